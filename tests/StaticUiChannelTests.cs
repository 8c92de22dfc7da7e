/*
 * Checks that StaticUiChannel<T> keeps a separate static channel for each item type. An item
 * written to ItemA's channel is read back from it as the same instance, while ItemB's channel
 * gives nothing.
 */
using Xunit;
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.SignApi.Model.Interfaces;
using ZaltaNex.Docs4ECM.SignAPI.Client.Core.SignApi.Util;

namespace ZaltaNex.Docs4ECM.SignAPI.Client.Tests
{
    public class StaticUiChannelTests
    {
        private class ItemA : ISignalItem { }

        private class ItemB : ISignalItem { }

        /// <summary>
        /// TryWrite returns false when the channel cannot take the item at once, and the assert
        /// turns that into a test failure.
        /// </summary>
        private static void Send(ItemA item) => Assert.True(StaticUiChannel<ItemA>.channel.Writer.TryWrite(item));

        [Fact]
        public void ItemWrittenInOnePlaceIsReadElsewhereOnlyFromItsOwnTypesChannel()
        {
            var item = new ItemA();
            Send(item);

            Assert.False(StaticUiChannel<ItemB>.channel.Reader.TryRead(out _));
            Assert.True(StaticUiChannel<ItemA>.channel.Reader.TryRead(out var read));
            Assert.Same(item, read);
        }
    }
}
