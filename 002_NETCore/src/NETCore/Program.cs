/*
 * Scans over Bluetooth for a device named MetaWear, connects to it, holds the link briefly, then
 * disconnects. Each scan result is printed, and the first match stops the scan and runs the
 * connection sequence synchronously inside the scan handler. Errors are only printed, never
 * rethrown.
 */
using System;
using System.Threading.Tasks;

using MbientLab.MetaWear.NetStandard;
using MbientLab.Warble;
using MbientLab.MetaWear;
using System.Threading;

namespace MetaWear.NETCore
{
    class Program
    {
        static void Main(string[] args)
        {
            // Create a Bluetooth scanner to find the MetaWear
            Console.WriteLine("Scanning for sensors ....");

            Scanner.Start(null, null);
            Scanner.OnResultReceived += Recieved;

            // Keeps the process alive until Enter is pressed, while scan results arrive through
            // the handler.
            Console.ReadLine();



        }
        private static void Recieved(ScanResult obj)
        {
            Console.WriteLine("mac: " + obj.Mac + " power: " + obj.Rssi);
            // The name must match exactly, including case.
            if (obj.Name == "MetaWear")
            {
                Console.WriteLine("****FOUND: " + obj.Mac + ":" + obj.Name + ":" + obj.Rssi);

                Scanner.Stop();
                MainAsync(obj.Mac).Wait();
            }

        }

        private async static Task MainAsync(String mac) {
            IMetaWearBoard mwBoard = null;
            try
            {
                // Get a reference for a specific MetaWear sensor and try connecting to it
                mwBoard = Application.GetMetaWearBoard(mac);

                // this retries
                try
                {
                    Console.WriteLine("Connecting ..");
                    await mwBoard.InitializeAsync();
                    Console.WriteLine("Connected!");
                }
                catch (Exception e)
                {
                    Console.WriteLine("error:" + e.Message + " -->retry");
                    // A second failure reaches the outer catch, which prints it and skips the
                    // disconnect.
                    await mwBoard.InitializeAsync();
                    Console.WriteLine("Connected from retry !");
                }

                // Holds the connection for three seconds, blocking the thread instead of awaiting.
                Thread.Sleep(3000);


                // Disconnect
                Console.WriteLine("Disconnecting ...");
                await mwBoard.DisconnectAsync();
                Console.WriteLine("Disconnected !");
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }

    }
}
