using System.Diagnostics;
using System.Text.RegularExpressions;
using Xunit;

namespace ElementyProgramowaniaWspolbieznego.Tests;

public class ProgramTests
{
    // Uruchamia zbudowany program tak jak użytkownik i czyta pierwsze ileLinii linii, każdą z limitem czasu.
    static string[] Uruchom(string argument, int ileLinii, out Process proces)
    {
        proces = Process.Start(new ProcessStartInfo("dotnet", "ElementyProgramowaniaWspolbieznego.dll " + argument)
        {
            WorkingDirectory = AppContext.BaseDirectory,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        })!;
        var linie = new string[ileLinii];
        for (int i = 0; i < ileLinii; i++)
            linie[i] = proces.StandardOutput.ReadLineAsync().WaitAsync(TimeSpan.FromSeconds(60)).Result ?? "";
        return linie;
    }

    [Fact]
    public void BezArgumentuWynikZadaniaPrzychodziPrzedEnter()
    {
        long przed = DateTime.Now.Ticks;
        var linie = Uruchom("", 7, out var proces);
        long po = DateTime.Now.Ticks;
        // Miejsce linii "Początek działania akcji" wśród pierwszych nie jest ustalone.
        Assert.Single(linie, l => Regex.IsMatch(l, @"^Początek działania akcji \(\d+\) - zadanie-metoda asynchroniczna$"));
        var reszta = string.Join("\n", linie.Where(l => !l.StartsWith("Początek")));
        var m = Regex.Match(reszta, @"^Main - początek\nAkcja została uruchomiona \(\d+\)\nMain - koniec\nNaciśnij ENTER\.\.\.\n" +
            @"Koniec działania akcji \(\d+\) - zadanie-metoda asynchroniczna\nZadanie \(\d+\) - (\d+)$");
        Assert.True(m.Success, reszta);
        Assert.InRange(long.Parse(m.Groups[1].Value), przed, po);
        Assert.False(proces.HasExited);
        proces.StandardInput.WriteLine();
        Assert.True(proces.WaitForExit(60000));
        Assert.Equal(0, proces.ExitCode);
    }
}
