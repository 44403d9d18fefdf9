/*
 * Scans for Bluetooth devices, printing each MAC and signal strength, and when a device advertises
 * the name "MetaWear" it stops scanning and runs a connection test on it. The test initializes the
 * board, retrying once on failure, holds the link three seconds, disconnects, waits five seconds,
 * then opens and closes a plain GATT connection to the same address.
 */
using System;
using System.Threading.Tasks;
using MbientLab.Warble;
using MbientLab.MetaWear.NetStandard;
using MbientLab.MetaWear;
using System.Threading;

namespace MetaWear.NETCore
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Scanning for sensors ....");

            Scanner.Start();
            Scanner.OnResultReceived += Recieved;

            // Keeps Main from returning, so scan results keep arriving until Enter is pressed.
            Console.ReadLine();
        }

        private static void Recieved(ScanResult obj)
        {
            Console.WriteLine("mac: " + obj.Mac + " power: " + obj.Rssi);
            if (obj.Name == "MetaWear")
            {
                Console.WriteLine("****FOUND: " + obj.Mac + ":" + obj.Name + ":" + obj.Rssi);
                Scanner.Stop();
                // Blocking on the task means this handler returns only after the whole test
                // sequence finishes.
                MainAsync(obj.Mac).Wait();
            }
        }



        static async Task MainAsync(string mac)
        {

            try
            {
                IMetaWearBoard board = Application.GetMetaWearBoard(mac);

                try
                {
                    Console.WriteLine("Connecting ..");
                    await board.InitializeAsync();
                    Console.WriteLine("Connected!");
                }
                catch (Exception boardInitException)
                {
                    // A second failure is not caught here; it reaches the outer catch, which skips
                    // the disconnect and the GATT test.
                    Console.WriteLine("error:" + boardInitException.Message + " -->retry");
                    await board.InitializeAsync();
                    Console.WriteLine("Connected from retry !");
                }

                Thread.Sleep(3000);

                Console.WriteLine("Disconnecting ...");
                await board.DisconnectAsync();
                Console.WriteLine("Disconnected !");

                Thread.Sleep(5000);

                try
                {
                    // Reuses the same MAC for a second, separate connection through the Warble
                    // library.
                    Gatt gatt = new Gatt(mac);
                    await gatt.ConnectAsync();
                    Console.WriteLine("Connected!  from Wrable C++");

                    gatt.Disconnect();
                    Console.WriteLine("Disconnected from Wrable C++!");
                }
                catch (Exception ex)
                {
                    Console.WriteLine("error:" + ex.Message + " -->Wrable");
                }
            }
            catch(Exception ex)
            {
                Console.WriteLine("error: " + ex.Message);
            }           
        }
    }
}
