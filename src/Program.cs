/*
 * Runs one of four small concurrency demos, chosen by the first command-line argument. The loop
 * demo times 1000 Parallel.For passes over 10000 random doubles. The task demos start a task that
 * sleeps 500 ms and returns the current tick count. They print managed thread IDs so the caller's
 * thread can be compared with the worker's thread. One demo blocks on Result and the other awaits.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace ElementyProgramowaniaWspolbieznego
{
    class Program
    {
        /// <summary>
        /// Applies asin(sin(x)) ten times. For inputs in [0,1) this gives back roughly the same
        /// value, so the call serves only as CPU load.
        /// </summary>
        static double obliczenia(double argument)
        {
            for (int i = 0; i < 10; i++)
                argument = Math.Asin(Math.Sin(argument));
            return argument;
        }

        static void MainPętla(string[] args)
        {
            Random r = new Random();
            double[] tablica = new double[10000];
            for (int i = 0; i < tablica.Length; i++)
                tablica[i] = r.NextDouble();
            int ile = 1000;
            double[] wyniki = new double[tablica.Length];
            // TickCount is in milliseconds, so the difference covers all 1000 passes together.
            int czas = Environment.TickCount;
            // Each Parallel.For call returns only after every index is done. Each index writes
            // only its own slot of wyniki, so the iterations share no written state and need no
            // lock.
            for (int czeka = 0; czeka < ile; czeka++)
                Parallel.For(0, tablica.Length,
                            (int i) => wyniki[i] = obliczenia(tablica[i]));
            czas = Environment.TickCount - czas;
            Console.WriteLine("Obliczenia sekwencyjne trwały " + czas + " ms");
        }

        static void MainZadanie(string[] args)
        {
            Func<object, long> praca =
                (object argument) =>
                {
                    Console.WriteLine("Początek działania akcji (" +
                        Thread.CurrentThread.ManagedThreadId + ") - "
                        + argument);
                    Thread.Sleep(500);
                    Console.WriteLine("Koniec działania akcji (" + 
                        Thread.CurrentThread.ManagedThreadId + ") - "
                        + argument);
                    return DateTime.Now.Ticks;
                };
            // A task built with new does not run until Start is called. The string is passed to
            // praca as its state argument.
            Task<long> t = new Task<long>(praca, "zadanie");
            t.Start();
            Console.WriteLine("Akcja została uruchomiona (" + 
                Thread.CurrentThread.ManagedThreadId + ")");
            // Result blocks this thread for about 500 ms, until the lambda has returned its tick
            // count.
            long rezultat = t.Result;
            Console.WriteLine("Zadanie (" +
                Thread.CurrentThread.ManagedThreadId + ") - " + rezultat);
        }

        /// <summary>
        /// Returns a task that is already started, so callers can either block on Result or await
        /// it.
        /// </summary>
        static Task<long> ZrobCosAsync(object argument)
        {
            Func<object, long> praca =
                (object _argument) =>
                {
                    Console.WriteLine("Początek działania akcji (" +
                        Thread.CurrentThread.ManagedThreadId + ") - "
                        + _argument);
                    Thread.Sleep(500);
                    Console.WriteLine("Koniec działania akcji (" +
                        Thread.CurrentThread.ManagedThreadId + ") - "
                        + _argument);
                    return DateTime.Now.Ticks;
                };
            Task<long> t = new Task<long>(praca, argument);
            t.Start();
            return t;
        }

        static void MainZadanieMetoda(string[] args)
        {
            Task<long> t = ZrobCosAsync("zadanie-metoda asynchroniczna");
            Console.WriteLine("Akcja została uruchomiona (" +
                Thread.CurrentThread.ManagedThreadId + ")");
            long rezultat = t.Result;
            Console.WriteLine("Zadanie (" +
                Thread.CurrentThread.ManagedThreadId + ") - " + rezultat);
        }

        static async void AsyncMain(string[] args)
        {
            Task<long> t = ZrobCosAsync("zadanie-metoda asynchroniczna");
            Console.WriteLine("Akcja została uruchomiona (" +
                Thread.CurrentThread.ManagedThreadId + ")");
            // The code after await can continue on a pool thread, so the ID printed next may
            // differ from the one printed before.
            long rezultat = await t;
            Console.WriteLine("Zadanie (" +
                Thread.CurrentThread.ManagedThreadId + ") - " + rezultat);
        }

        static void Main(string[] args)
        {
            // A missing or unrecognised argument falls through to the async demo.
            switch (args.Length > 0 ? args[0] : "")
            {
                case "petla": MainPętla(args); return;
                case "zadanie": MainZadanie(args); return;
                case "zadanie-metoda": MainZadanieMetoda(args); return;
            }
            Console.WriteLine("Main - początek");
            // AsyncMain returns to Main at its await, so "koniec" is usually printed first.
            // ReadLine keeps the process alive until the awaited result is printed.
            AsyncMain(args);
            Console.WriteLine("Main - koniec");
            Console.WriteLine("Naciśnij ENTER...");
            Console.ReadLine();
        }
    }
}
