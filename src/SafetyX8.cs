using System;
using System.Collections.Generic;
using System.Linq;
using SRODL.Interfaces.SafetyProtocols;
using SRODL.Interfaces;
using SRODL.ClassDefinition.SafetyProtocols;
using SRODL.ClassDefinition.Position;
using SRODL.ClassDefinition.Report;
using SRODL.Exceptions.SafetyProtocols;

namespace SafetyX8
{
    public class SafetyX8 : IProtocolHandler
    {
        private List<int> retValueRotaIds;

        public SafetyX8()
        {
            retValueRotaIds = new List<int>();
            retValueRotaIds.Add(1);
        }

        /// <summary>
        /// Decodifica o formato do comando de posição e retorna a posição
        /// </summary>
        /// <param name="cmd">Comando de Posição</param>
        /// <returns>Posição na forma do tipo genérico ISafetyProtocolPositionReturn</returns>
        private IPosition DecodePosition(string cmd)
        {
            string[] aux = cmd.Split(',');
            IPosition saida = null;

            int year, month, day, hour, minute, second; //date variables

            //Primeiro, verifica se o número de argumentos é o esperado
            if (aux.Length == 13 || aux.Length == 11)
            {
                // Field 1 is a fixed-width timestamp yyyyMMddHHmmss, e.g. "20240315134502" gives
                // 2024-03-15 13:45:02; a shorter field makes Substring throw, which Parse turns
                // into an ERROR result.
                year = Int32.Parse(aux[1].Substring(0, 4));
                month = Int32.Parse(aux[1].Substring(4, 2));
                day = Int32.Parse(aux[1].Substring(6, 2));
                hour = Int32.Parse(aux[1].Substring(8, 2));
                minute = Int32.Parse(aux[1].Substring(10, 2));
                second = Int32.Parse(aux[1].Substring(12, 2));
            }
            else
            {
                throw new ArgumentException();
            }

            if (aux.Length == 13)
            {
                // Field 3 is latitude and field 2 is longitude, both in millionths of a degree, so
                // -23550520 becomes -23.55052; swapping the indexes would swap the axes.
                saida = new Position(-1, new DateTime(year, month, day, hour, minute, second), //datahora
                                    float.Parse(aux[3]) / 1000000, //Latitude
                                    float.Parse(aux[2]) / 1000000, //Longitude
                                    Int32.Parse(aux[4]), //Velocidade
                                    Int32.Parse(aux[5]), //Status
                                    Int32.Parse(aux[6]), //Direção
                                    Int32.Parse(aux[7]), //NumSat
                                    Int32.Parse(aux[8]), //EventID
                                    Int32.Parse(aux[9]), //TempComm
                                    Int32.Parse(aux[10]), //TagID
                                    float.Parse(aux[11]), //PosState
                                    float.Parse(aux[12]), //Razao da Caixa de Trocas
                                    true);
            }
            else if (aux.Length == 11)
            {
                // The 11-field form has no PosState or gear-ratio fields, so both are filled with
                // 0.
                saida = new Position(-1, new DateTime(year, month, day, hour, minute, second), //datahora
                                    float.Parse(aux[3]) / 1000000, //Latitude
                                    float.Parse(aux[2]) / 1000000, //Longitude
                                    Int32.Parse(aux[4]), //Velocidade
                                    Int32.Parse(aux[5]), //Status
                                    Int32.Parse(aux[6]), //Direção
                                    Int32.Parse(aux[7]), //NumSat
                                    Int32.Parse(aux[8]), //EventID
                                    Int32.Parse(aux[9]), //TempComm
                                    Int32.Parse(aux[10]), //TagID
                                    0, //PosState
                                    0, //Razao da Caixa de Trocas
                                    true);
            }

            if (saida != null)
            {
                // Every decoded position is marked as covered, whatever its fields say.
                saida.Cobertura = true;
            }

            return saida;
        }

        /// <summary>
        /// Decodifica o formato do comando de relatorio e retorna o relatorio
        /// </summary>
        /// <param name="cmd">Comando de Relatorio</param>
        /// <returns>Relatorio na forma do tipo genérico ISafetyProtocolReportReturn</returns>
        private IReport DecodeReport(string cmd)
        {
            IReport returner = null;

            string[] fields = cmd.Split(',');
            // The id is read even when no comma-separated fields follow it, e.g. "$report=12".
            if (fields.Length > 0)
            {
                string aux;
                int idrel;

                // Strips "report", "=" and "$" from the first field so only the numeric id is
                // left, e.g. "$report=12" yields 12.
                aux = fields[0].Replace("report", "").Replace("=", "").Replace("$", "");
                try
                {
                    idrel = Int32.Parse(aux);
                    returner = new Report();
                    returner.PK_ReportId = idrel;
                }
                catch (Exception e)
                {
                    // Rethrowing this way resets the stack trace; Parse catches the exception and
                    // returns it as ERROR either way.
                    throw e;
                }
            }
            return returner;
        }

        #region IProtocolHandler Members

        /// <summary>
        /// Identifica se o comando é compatível com o protocolo. Isso é importante para que seja possivel identificar automaticamente qual protocolo deve ser usado nas mensagens recebidas.
        /// </summary>
        /// <param name="commandStr">String com o comando</param>
        /// <returns>TRUE se for compatível, FALSE do contrário</returns>
        public bool IsCommandCompatible(string commandStr)
        {
            // These two prefixes must match the branches in Parse: "$" for reports and commands,
            // "101" for positions.
            return (commandStr.StartsWith("$") || commandStr.StartsWith("101"));
        }

        /// <summary>
        /// Converte os parametros no padrão do protocolo
        /// </summary>
        /// <returns>Comando no formato do protocolo</returns>
        public string Encode(string header, object[] fields, SRODL.Interfaces.Engine.OutputMode m)
        {
            // Replaces DateTime entries in the caller's array with the same 14-digit timestamp
            // used by incoming positions, so the array is changed in place.
            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i] is DateTime)
                {
                    DateTime dt = (DateTime)fields[i];
                    fields[i] = string.Format("{0:0000}{1:00}{2:00}{3:00}{4:00}{5:00}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
                }
            }
            // The header is a format string whose placeholders index into fields; a placeholder
            // beyond fields.Length throws FormatException.
            return string.Format(header, fields) + this.EndCharCommand;
        }

        /// <summary>
        /// Parse um comando e retorna o que ele representa
        /// </summary>
        /// <param name="cmd">String do comando</param>
        /// <returns>Retorno do tipo pré-definido</returns>
        public ReturnableType Parse(string cmd)
        {
            ReturnableType ret = null;

            try
            {
                if (cmd.StartsWith("$"))
                {
                    // The match ignores case, so any "$" message containing "report" anywhere is
                    // decoded as a report, and all other "$" messages are passed through unchanged
                    // as COMMAND.
                    if (cmd.ToLower().Contains("report"))
                    {
                        ret = new ReturnableType(RetType.REPORT, DecodeReport(cmd));
                    }
                    else
                    {
                        ret = new ReturnableType(RetType.COMMAND, cmd);
                    }
                }
                //Caso seja um comando de posição
                else if (cmd.StartsWith("101"))
                {
                    IPosition pos = DecodePosition(cmd);

                    // A gear-ratio value of exactly 1 classifies the position as route data; the
                    // 11-field form always gets 0 and so is always a plain POSITION.
                    if (pos.Razao == 1) // se H caixa de trocas está ligada
                    {
                        ret = new ReturnableType(RetType.ROTA, pos);
                    }
                    else
                    {
                        ret = new ReturnableType(RetType.POSITION, pos);
                    }
                }
                else
                {
                    throw new InvalidCommandException();
                }

            }
            catch (Exception e)
            {
                ret = new ReturnableType(RetType.ERROR, e);
            }


            return ret;
        }

        /// <summary>
        /// Método para pré-processa o dados.
        /// </summary>
        /// <param name="cmd">Dado a ser pré-processado.</param>
        /// <returns>Dado pré-processado</returns>
        public string PreTreatmentDataCall(string cmd)
        {
            return cmd;
        }

        /// <summary>
        /// Carácter de inicio de envio de comandos
        /// </summary>
        public string StartCharCommand
        {
            get { return "";  }
        }

        /// <summary>
        /// Carácter de fim de comando
        /// </summary>
        public string EndCharCommand
        {
            get { return "\r\n"; }
        }

        /// <summary>
        /// Carácter de inicio de envio de rota
        /// </summary>
        public string StartCharRota
        {
            get { return "";  }
        }

        /// <summary>
        /// Carácter de fim de envio de rota
        /// </summary>
        public string EndCharRota
        {
            get { return "\r\n"; }
        }

        /// <summary>
        /// Mensagem de final de leitura de rota
        /// </summary>
        public string MessageEndRota
        {
            get { return "Download Completed"; }
        }

        /// <summary>
        /// Caracteres de nova linha
        /// </summary>
        public string NewLine
        {
            get { return "\r\n"; }
        }

        /// <summary>
        /// O código do protocolo de segurança na lógica interna da difusão
        /// </summary>
        public int InternalCode
        {
            get { return 3; }
        }

        #endregion


        public string DeleteRota(int NumPosicoes)
        {
            return string.Empty;
        }

        public string MessageStartRota
        {
            get { return "getlogsel"; }
        }


        public List<int> RotaIDs
        {
            get
            {
                // Returns a new list on each call, so callers cannot change the route ids seen by
                // later callers.
                List<int> ids = new List<int>();
                ids.Add(1);
                return ids;
            }
        }
    }
}
