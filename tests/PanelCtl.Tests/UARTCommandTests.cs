/*
 * Checks the frames UARTCommand builds for query, set and multi-value commands, and that it
 * extracts the data bytes from a reply, with each frame obtained through Frame.
 */
using System;
using System.Collections.Generic;
using TorreVik.Controller;
using Xunit;

namespace PanelCtl.Tests
{
    /// <summary>
    /// Frames as UARTCommand writes them: ATTN, ADDR, C1 C2 C3, LEN, IHCHK, DATA, IDCHK.
    /// </summary>
    public class UARTCommandTests
    {
        private readonly UARTCommand _uart;

        public UARTCommandTests()
        {
            // The board options variable is set before UARTCommand is constructed, so it is
            // present when the instance is created.
            Environment.SetEnvironmentVariable("MX_BASEBOARD_CONFIG_OPTIONS", Panel.BoardOptions);
            _uart = new UARTCommand();
        }

        private byte[] Frame(string command, params int[] values)
        {
            int length = 0;
            // The array may be longer than the frame, so it is cut to the length returned by
            // reference, and a null frame stays null.
            byte[] frame = _uart.PrepareUARTCommand(command, new List<int>(values), ref length);
            return frame == null ? null : frame[..length];
        }

        [Fact]
        public void QueryAndSetFramesCarryBothChecksums()
        {
            // IHCHK is the one's complement of the header sum's low byte:
            // 0x3A+0x01+0x42+0x4C+0x49+0x00 = 0x112, so ~0x12 = 0xED, and '?' gives LEN 0 with no
            // data.
            Assert.Equal(new byte[] { 0x3A, 0x01, 0x42, 0x4C, 0x49, 0x00, 0xED }, Frame("BLI", '?'));
            Assert.Equal(new byte[] { 0x3A, 0x01, 0x42, 0x4C, 0x49, 0x01, 0xEC, 0x05, 0xFA }, Frame("BLI", 5));
        }

        [Fact]
        public void NewCommandsAreFramed()
        {
            Assert.Equal(new byte[] { 0x3A, 0x01, 0x4C, 0x45, 0x44, 0x01, 0xEE, 0x06, 0xF9 }, Frame("LED", 6));
            // Three values give LEN 3, and IDCHK = ~(0x01+0x01+0x2C) = ~0x2E = 0xD1.
            Assert.Equal(new byte[] { 0x3A, 0x01, 0x4C, 0x53, 0x4C, 0x03, 0xD6, 0x01, 0x01, 0x2C, 0xD1 }, Frame("LSL", 1, 1, 44));
            Assert.Equal(new byte[] { 0x3A, 0x01, 0x53, 0x59, 0x3F, 0x00, 0xD9 }, Frame("SY?", '?'));
            Assert.Null(Frame("XYZ", 1));
        }

        [Fact]
        public void ExtractReadsTheDataAfterTheHeaderChecksum()
        {
            byte[] reply = new byte[256];
            // LEN 2 selects the two bytes after the header checksum byte.
            new byte[] { 0x3A, 0x01, 0x4C, 0x53, 0x44, 0x02, 0x00, 0x01, 0x2C, 0xD2 }.CopyTo(reply, 0);
            Assert.Equal(new byte[] { 0x01, 0x2C }, _uart.ExtractDataFromUARTCommand(reply));
        }
    }
}
