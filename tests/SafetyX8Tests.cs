/*
 * xUnit tests that drive SafetyX8 only through IProtocolHandler. They check which lines it claims,
 * the decoding of positions with 11 or 13 fields, how the last field separates route points from
 * positions, and report and command lines. They also check that Parse returns failures as ERROR
 * results instead of throwing, how Encode formats and writes back dates, and the route-download
 * settings.
 */
using System;
using System.Collections.Generic;
using SRODL.Interfaces.Engine;
using SRODL.Interfaces.SafetyProtocols;
using SRODL.ClassDefinition.SafetyProtocols;
using SRODL.ClassDefinition.Position;
using SRODL.ClassDefinition.Report;
using SRODL.Exceptions.SafetyProtocols;
using Xunit;

namespace SafetyX8Tests
{
    public class SafetyX8Tests
    {
        /// <summary>
        /// xUnit creates a new instance of the test class for each fact, so no test sees handler
        /// state left by another.
        /// </summary>
        private readonly IProtocolHandler handler = new SafetyX8.SafetyX8();

        [Fact]
        public void TellsItsOwnLines()
        {
            // A "$" line and a line that starts with a numeric id count as this protocol's; a line
            // starting "GPRMC" does not.
            Assert.True(handler.IsCommandCompatible("$OK"));
            Assert.True(handler.IsCommandCompatible("101,20240315134502"));
            Assert.False(handler.IsCommandCompatible("GPRMC,101"));
        }

        [Fact]
        public void DecodesThirteenFieldPosition()
        {
            // The date field is read as yyyyMMddHHmmss, giving 2024-03-15 13:45:02. The third
            // field, -46633308, becomes longitude -46.633308 (divided by one million) and the
            // fourth becomes latitude, so longitude comes first on the line.
            ReturnableType ret = handler.Parse("101,20240315134502,-46633308,-23550520,60,1,180,8,5,30,7,2.5,3");

            Assert.Equal(RetType.POSITION, ret.Type);
            Position p = Assert.IsType<Position>(ret.Value);
            Assert.Equal(new DateTime(2024, 3, 15, 13, 45, 2), p.DataHora);
            // The precision argument compares after rounding to 4 decimals, since the float cannot
            // hold -23.55052 exactly.
            Assert.Equal(-23.55052f, p.Latitude, 4);
            Assert.Equal(-46.633308f, p.Longitude, 4);
            Assert.Equal(new int[] { 60, 1, 180, 8, 5, 30, 7 },
                         new int[] { p.Velocidade, p.Status, p.Direcao, p.NumSat, p.EventID, p.TempComm, p.TagID });
            Assert.Equal(2.5f, p.PosState);
            Assert.Equal(3f, p.Razao);
            // The Position constructor does not take Cobertura, so the handler must set it after
            // construction.
            Assert.True(p.Cobertura);
        }

        [Fact]
        public void DecodesElevenFieldPositionWithoutStateAndRatio()
        {
            // With eleven fields, the state and ratio fields are absent and come back as 0.
            ReturnableType ret = handler.Parse("101,20240315134502,-46633308,-23550520,60,1,180,8,5,30,7");

            Assert.Equal(RetType.POSITION, ret.Type);
            Position p = Assert.IsType<Position>(ret.Value);
            Assert.Equal(0f, p.PosState);
            Assert.Equal(0f, p.Razao);
        }

        [Fact]
        public void GearRatioOneIsRoutePoint()
        {
            // This is the same line as in the 13-field test except for the last field: 1 gives
            // ROTA, while 3 gave POSITION.
            ReturnableType ret = handler.Parse("101,20240315134502,-46633308,-23550520,60,1,180,8,5,30,7,2.5,1");

            Assert.Equal(RetType.ROTA, ret.Type);
            Assert.IsType<Position>(ret.Value);
        }

        [Fact]
        public void DecodesReports()
        {
            // The id is the number after "$report=", with or without a trailing ",…". A
            // non-numeric id comes back as an ERROR with a FormatException.
            ReturnableType ret = handler.Parse("$report=12,ok");
            Assert.Equal(RetType.REPORT, ret.Type);
            Assert.Equal(12, Assert.IsType<Report>(ret.Value).PK_ReportId);

            ret = handler.Parse("$report=12");
            Assert.Equal(RetType.REPORT, ret.Type);
            Assert.Equal(12, Assert.IsType<Report>(ret.Value).PK_ReportId);

            ret = handler.Parse("$report=x,ok");
            Assert.Equal(RetType.ERROR, ret.Type);
            Assert.IsType<FormatException>(ret.Value);
        }

        [Fact]
        public void PassesOtherDollarLinesAsCommand()
        {
            // Any other "$" line comes back unchanged as a COMMAND string.
            ReturnableType ret = handler.Parse("$OK,setapn");

            Assert.Equal(RetType.COMMAND, ret.Type);
            Assert.Equal("$OK,setapn", ret.Value);
        }

        [Fact]
        public void FlagsBadLinesAsError()
        {
            // An unknown prefix gives InvalidCommandException. Four fields give ArgumentException.
            // A 12-digit date, which has no seconds, gives ArgumentOutOfRangeException.
            ReturnableType ret = handler.Parse("GPRMC,1,2");
            Assert.Equal(RetType.ERROR, ret.Type);
            Assert.IsType<InvalidCommandException>(ret.Value);

            ret = handler.Parse("101,20240315134502,1,2");
            Assert.Equal(RetType.ERROR, ret.Type);
            Assert.IsType<ArgumentException>(ret.Value);

            ret = handler.Parse("101,202403151345,-46633308,-23550520,60,1,180,8,5,30,7");
            Assert.Equal(RetType.ERROR, ret.Type);
            Assert.IsType<ArgumentOutOfRangeException>(ret.Value);
        }

        [Fact]
        public void EncodesDatesAndEndsLine()
        {
            object[] fields = new object[] { "A", new DateTime(2024, 3, 15, 13, 45, 2) };

            // Encode turns DateTime fields into yyyyMMddHHmmss and appends CRLF. It also writes
            // the formatted text back into the caller's array, which the next assert checks.
            Assert.Equal("SET,A,20240315134502\r\n", handler.Encode("SET,{0},{1}", fields, OutputMode.GPRS));
            Assert.Equal("20240315134502", fields[1]);
            // A placeholder index past the two fields throws FormatException, and in SMS mode as
            // well.
            Assert.Throws<FormatException>(delegate { handler.Encode("SET,{2}", fields, OutputMode.SMS); });
        }

        [Fact]
        public void GivesRouteDownloadSettings()
        {
            Assert.Equal("getlogsel", handler.MessageStartRota);
            Assert.Equal("Download Completed", handler.MessageEndRota);
            Assert.Equal(string.Empty, handler.DeleteRota(5));
            // RotaIDs hands out a new list on each read, so adding to one copy leaves the
            // handler's ids as {1}.
            List<int> ids = handler.RotaIDs;
            Assert.Equal(new List<int> { 1 }, ids);
            ids.Add(2);
            Assert.Equal(new List<int> { 1 }, handler.RotaIDs);
        }
    }
}
