// Stand-in for the contract of the host engine that loads the protocol handlers (the SRODL
// namespaces), which is not to be had: only the members that src/SafetyX8.cs and example/ use.
using System;
using System.Collections.Generic;
using SRODL.Interfaces;
using SRODL.ClassDefinition.SafetyProtocols;

namespace SRODL.Interfaces.Engine
{
    /// <summary>
    /// Declares the engine types the handler and the example use: output modes, interfaces for
    /// positions, reports and handlers, a Position that is fixed by its constructor except for a
    /// writable Cobertura, a Report, the result kinds with their ReturnableType pair, and an
    /// exception type that declares no members.
    /// </summary>
    public enum OutputMode
    {
        GPRS,
        SMS
    }
}

namespace SRODL.Interfaces
{
    public interface IPosition
    {
        bool Cobertura { get; set; }
        float Razao { get; }
    }

    public interface IReport
    {
        int PK_ReportId { get; set; }
    }
}

namespace SRODL.Interfaces.SafetyProtocols
{
    public interface IProtocolHandler
    {
        bool IsCommandCompatible(string commandStr);
        string Encode(string header, object[] fields, SRODL.Interfaces.Engine.OutputMode m);
        ReturnableType Parse(string cmd);
        string PreTreatmentDataCall(string cmd);
        string StartCharCommand { get; }
        string EndCharCommand { get; }
        string StartCharRota { get; }
        string EndCharRota { get; }
        string MessageEndRota { get; }
        string NewLine { get; }
        int InternalCode { get; }
        string DeleteRota(int NumPosicoes);
        string MessageStartRota { get; }
        List<int> RotaIDs { get; }
    }
}

namespace SRODL.ClassDefinition.Position
{
    public class Position : IPosition
    {
        public Position(int pkPositionId, DateTime dataHora, float latitude, float longitude, int velocidade, int status,
                        int direcao, int numSat, int eventId, int tempComm, int tagId, float posState, float razao, bool valida)
        {
            PK_PositionId = pkPositionId;
            DataHora = dataHora;
            Latitude = latitude;
            Longitude = longitude;
            Velocidade = velocidade;
            Status = status;
            Direcao = direcao;
            NumSat = numSat;
            EventID = eventId;
            TempComm = tempComm;
            TagID = tagId;
            PosState = posState;
            Razao = razao;
            Valida = valida;
        }

        public int PK_PositionId { get; private set; }
        public DateTime DataHora { get; private set; }
        public float Latitude { get; private set; }
        public float Longitude { get; private set; }
        public int Velocidade { get; private set; }
        public int Status { get; private set; }
        public int Direcao { get; private set; }
        public int NumSat { get; private set; }
        public int EventID { get; private set; }
        public int TempComm { get; private set; }
        public int TagID { get; private set; }
        public float PosState { get; private set; }
        public float Razao { get; private set; }
        public bool Valida { get; private set; }
        public bool Cobertura { get; set; }
    }
}

namespace SRODL.ClassDefinition.Report
{
    public class Report : IReport
    {
        public int PK_ReportId { get; set; }
    }
}

namespace SRODL.ClassDefinition.SafetyProtocols
{
    public enum RetType
    {
        POSITION,
        ROTA,
        REPORT,
        COMMAND,
        ERROR
    }

    public class ReturnableType
    {
        public ReturnableType(RetType type, object value)
        {
            Type = type;
            Value = value;
        }

        public RetType Type { get; private set; }
        public object Value { get; private set; }
    }
}

namespace SRODL.Exceptions.SafetyProtocols
{
    public class InvalidCommandException : Exception
    {
    }
}
