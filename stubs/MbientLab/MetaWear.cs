// Stand-in for the MetaWear SDK (MbientLab.MetaWear, MbientLab.MetaWear.NetStandard) and its board.
// The board is reached through the Warble stand-in's Gatt, so it follows the devices in WARBLE_DEVICES.
using System.Threading.Tasks;
using MbientLab.Warble;

namespace MbientLab.MetaWear
{
    public interface IMetaWearBoard
    {
        Task InitializeAsync();
        Task DisconnectAsync();
    }
}

namespace MbientLab.MetaWear.NetStandard
{
    public static class Application
    {
        /// <summary>
        /// Connects only; the real SDK's InitializeAsync also discovers the board's modules.
        /// </summary>
        public static IMetaWearBoard GetMetaWearBoard(string mac)
        {
            return new Board(new Gatt(mac));
        }

        private class Board : IMetaWearBoard
        {
            private readonly Gatt gatt;

            internal Board(Gatt gatt)
            {
                this.gatt = gatt;
            }

            public Task InitializeAsync()
            {
                return gatt.ConnectAsync();
            }

            public Task DisconnectAsync()
            {
                gatt.Disconnect();
                return Task.CompletedTask;
            }
        }
    }
}
