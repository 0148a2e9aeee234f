/*
 * Each test starts the built program as a child process through dotnet with a mode argument, reads
 * a fixed number of its output lines and matches them against regular expressions. Lines starting
 * with "Początek" are checked on their own and then removed, because their place varies. The
 * remaining lines are joined with "\n" and must match one exact sequence. The number printed last
 * is checked to lie between clock readings taken around the run.
 */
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
        // The task's value must be a DateTime.Now tick count taken while the seven lines were
        // being read.
        Assert.InRange(long.Parse(m.Groups[1].Value), przed, po);
        // After printing all seven lines, the program must still be waiting for ENTER; the empty
        // line written next lets it finish.
        Assert.False(proces.HasExited);
        proces.StandardInput.WriteLine();
        Assert.True(proces.WaitForExit(60000));
        Assert.Equal(0, proces.ExitCode);
    }

    [Fact]
    public void PetlaWypisujeTylkoCzasObliczen()
    {
        var zegar = Stopwatch.StartNew();
        var linie = Uruchom("petla", 1, out var proces);
        var m = Regex.Match(linie[0], @"^Obliczenia sekwencyjne trwały (\d+) ms$");
        Assert.True(m.Success, linie[0]);
        Assert.True(proces.WaitForExit(60000));
        zegar.Stop();
        // The reported milliseconds cannot exceed the stopwatch span, which covers everything from
        // process start to exit.
        Assert.InRange(long.Parse(m.Groups[1].Value), 0, zegar.ElapsedMilliseconds);
        Assert.Equal(0, proces.ExitCode);
        // An empty remainder shows that nothing was printed after the checked lines.
        Assert.Equal("", proces.StandardOutput.ReadToEnd());
    }

    [Theory]
    [InlineData("zadanie", "zadanie")]
    [InlineData("zadanie-metoda", "zadanie-metoda asynchroniczna")]
    public void ResultBlokujeWatekAzDoWynikuZadania(string wariant, string argument)
    {
        long przed = DateTime.Now.Ticks;
        var linie = Uruchom(wariant, 4, out var proces);
        long po = DateTime.Now.Ticks;
        // The start line must be one of the first two of the four lines.
        Assert.Single(linie[..2], l => Regex.IsMatch(l, @"^Początek działania akcji \(\d+\) - " + Regex.Escape(argument) + "$"));
        var reszta = string.Join("\n", linie.Where(l => !l.StartsWith("Początek")));
        var m = Regex.Match(reszta, @"^Akcja została uruchomiona \((\d+)\)\nKoniec działania akcji \(\d+\) - " +
            Regex.Escape(argument) + @"\nZadanie \((\d+)\) - (\d+)$");
        Assert.True(m.Success, reszta);
        // The id after "uruchomiona" must equal the id in the final line, so both refer to the
        // same task.
        Assert.Equal(m.Groups[1].Value, m.Groups[2].Value);
        Assert.InRange(long.Parse(m.Groups[3].Value), przed, po);
        Assert.True(proces.WaitForExit(60000));
        Assert.Equal(0, proces.ExitCode);
        Assert.Equal("", proces.StandardOutput.ReadToEnd());
    }
}
