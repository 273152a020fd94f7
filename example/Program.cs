// Plays the host engine's part: holds the Safety X8 handler as the engine does, encodes a command,
// or asks for a route download and reads the device's lines from standard input.
using System;
using SRODL.Interfaces.Engine;
using SRODL.Interfaces.SafetyProtocols;
using SRODL.ClassDefinition.SafetyProtocols;
using SRODL.ClassDefinition.Position;
using SRODL.ClassDefinition.Report;

namespace Example
{
    /// <summary>
    /// Acts as the host engine for a SafetyX8 handler, in one of two modes. If the first argument
    /// is "encode", the second argument becomes the header and each later argument becomes a field:
    /// a DateTime when it parses as one, otherwise the string. The result of the GPRS encoding is
    /// printed. Otherwise it prints the route request and route ids, then feeds standard-input
    /// lines through the handler and prints each result by the type of its value. Finally it prints
    /// the number of route points and the text DeleteRota gives for them.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            IProtocolHandler handler = new SafetyX8.SafetyX8();

            if (args.Length > 0 && args[0] == "encode")
            {
                object[] fields = new object[args.Length - 2];
                for (int i = 2; i < args.Length; i++)
                {
                    DateTime dt;
                    // TryParse uses the current culture. For example, `encode "SET,{0},{1}" A
                    // "2024-03-15 13:45:02"` gives the fields {"A", DateTime}, which the tests
                    // expect to encode as "SET,A,20240315134502" plus CRLF.
                    if (DateTime.TryParse(args[i], out dt))
                    {
                        fields[i - 2] = dt;
                    }
                    else
                    {
                        fields[i - 2] = args[i];
                    }
                }
                Console.Write(handler.Encode(args[1], fields, OutputMode.GPRS));
                return;
            }

            // The request is the handler's start character, its route-start message ("getlogsel"
            // in the tests) and its end character.
            Console.Write("Route request: {0}", handler.StartCharRota + handler.MessageStartRota + handler.EndCharRota);
            Console.WriteLine("Route ids: {0}", string.Join(",", handler.RotaIDs));

            int rotaPoints = 0;
            string line;
            // Reading stops at end of input or at a line equal to the end-of-route message
            // ("Download Completed" in the tests); that line is not parsed.
            while ((line = Console.ReadLine()) != null && line != handler.MessageEndRota)
            {
                // Lines the handler rejects are reported and never reach PreTreatmentDataCall or
                // Parse.
                if (!handler.IsCommandCompatible(line))
                {
                    Console.WriteLine("Not this protocol's: {0}", line);
                    continue;
                }

                // Parse reports a bad line as an ERROR result carrying the exception, so the
                // Exception branch below handles it and no try/catch is needed here.
                ReturnableType ret = handler.Parse(handler.PreTreatmentDataCall(line));
                Console.Write("{0}: ", ret.Type);
                // Only ROTA results are counted; they also carry a Position, so they are printed
                // by the Position branch too.
                if (ret.Type == RetType.ROTA)
                {
                    rotaPoints++;
                }

                if (ret.Value is Position)
                {
                    Position p = (Position)ret.Value;
                    Console.WriteLine("id {0}, {1:yyyy-MM-dd HH:mm:ss}, lat {2}, lon {3}, speed {4}, status {5}, heading {6}, satellites {7}, "
                                      + "event {8}, comm time {9}, tag {10}, pos state {11}, ratio {12}, valid {13}, covered {14}",
                                      p.PK_PositionId, p.DataHora, p.Latitude, p.Longitude, p.Velocidade, p.Status, p.Direcao, p.NumSat,
                                      p.EventID, p.TempComm, p.TagID, p.PosState, p.Razao, p.Valida, p.Cobertura);
                }
                else if (ret.Value is Report)
                {
                    Console.WriteLine("report id {0}", ((Report)ret.Value).PK_ReportId);
                }
                else if (ret.Value is Exception)
                {
                    Exception e = (Exception)ret.Value;
                    Console.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
                }
                else
                {
                    // COMMAND results carry the raw line as a string.
                    Console.WriteLine(ret.Value ?? "nothing");
                }
            }

            // The count fills both placeholders; the tests expect DeleteRota(5) to give an empty
            // string.
            Console.WriteLine("{0} route points; DeleteRota({0}) gives \"{1}\"", rotaPoints, handler.DeleteRota(rotaPoints));
        }
    }
}
