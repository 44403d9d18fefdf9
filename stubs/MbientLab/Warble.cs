// Stand-in for the Warble BLE library (MbientLab.Warble) and the Bluetooth radio it drives.
// The devices in range come from the setting WARBLE_DEVICES: entries "mac,name,rssi" separated by ';'.
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace MbientLab.Warble
{
    public class ScanResult
    {
        public string Mac { get; internal set; }
        public string Name { get; internal set; }
        public int Rssi { get; internal set; }
    }

    public static class Scanner
    {
        public static event Action<ScanResult> OnResultReceived;
        private static volatile bool scanning;

        internal static ScanResult[] InRange()
        {
            return (Environment.GetEnvironmentVariable("WARBLE_DEVICES") ?? "")
                .Split(';', StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split(','))
                .Select(fields => new ScanResult { Mac = fields[0], Name = fields[1], Rssi = int.Parse(fields[2]) })
                .ToArray();
        }

        /// <summary>
        /// This stub ignores config and hciMac, whereas Warble applies the scan settings and picks
        /// the Bluetooth adapter from them.
        /// </summary>
        public static void Start(object config = null, object hciMac = null)
        {
            scanning = true;
            new Thread(() =>
            {
                while (scanning)
                {
                    foreach (var result in InRange())
                    {
                        if (!scanning) return;
                        OnResultReceived?.Invoke(result);
                    }
                    Thread.Sleep(500);
                }
            }) { IsBackground = true }.Start();
        }

        public static void Stop()
        {
            scanning = false;
        }
    }

    public class Gatt
    {
        private readonly string mac;
        private ScanResult device;

        public Gatt(string mac)
        {
            this.mac = mac;
        }

        /// <summary>
        /// Only checks that the address is listed in range; unlike Warble, no connection is opened.
        /// </summary>
        public Task ConnectAsync()
        {
            device = Scanner.InRange().FirstOrDefault(result => result.Mac == mac);
            return device == null
                ? Task.FromException(new InvalidOperationException("device " + mac + " is not in range"))
                : Task.CompletedTask;
        }

        public void Disconnect()
        {
            device = null;
        }
    }
}
