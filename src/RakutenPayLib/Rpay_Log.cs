/*
 * Carries the identity of one logging session and sends each log or error line to
 * ServerConfig.LogWrite with it. That identity is the user, an operation label, a machine@user
 * performer, the machine info and a fresh GUID.
 */
using System;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Windows.Forms;

namespace RakutenPayLib
{
    public class Rpay_Log
    {
        private string UserId { get; set; }

        private string Performer { get; set; }

        private string MachineInfo { get; set; }

        private string ExecType { get; set; }

        /// <summary>
        /// A new GUID per instance, so every line written through one Rpay_Log shares this Uid and
        /// lines from two instances never do.
        /// </summary>
        public string Uid { get; set; }

        //コンストラクタ
        public Rpay_Log(string paramUserId, string paramExecType)
        {
            UserId = paramUserId;
            ExecType = paramExecType;
            Initializer();
            Uid = Guid.NewGuid().ToString();
        }

        //初期化
        private void Initializer()
        {
            Performer = Environment.MachineName + "@" + Environment.UserName;
            MachineInfo = Library.CreateMachineInfo();
        }

        /// <summary>
        /// The shorter overloads pass null for infile and outfile, which LogRecord later turns into
        /// empty strings. The LogWrite chain sends type "log" and the ErrorWrite chain sends
        /// "error"; nothing else differs between them.
        /// </summary>
        public void LogWrite(string StoreId, object obj, MethodBase method, string message)
        {
            LogWrite(StoreId, obj, method, message, null);
        }

        public void LogWrite(string StoreId, object obj, MethodBase method, string message, string infile)
        {
            LogWrite(StoreId, obj, method, message, infile, null);
        }

        public void LogWrite(string StoreId, object obj, MethodBase method, string message, string infile, string outfile)
        {
            Write(StoreId, "log", obj, method, message, infile, outfile);
        }

        public void ErrorWrite(string StoreId, object obj, MethodBase method, string message)
        {
            ErrorWrite(StoreId, obj, method, message, null);
        }

        public void ErrorWrite(string StoreId, object obj, MethodBase method, string message, string infile)
        {
            ErrorWrite(StoreId, obj, method, message, infile, null);
        }

        public void ErrorWrite(string StoreId, object obj, MethodBase method, string message, string infile, string outfile)
        {
            Write(StoreId, "error", obj, method, message, infile, outfile);
        }

        private void Write(string StoreId, string type, object obj, MethodBase method, string message, string infile, string outfile)
        {
            ServerConfig.LogWrite(Uid, UserId, StoreId, Performer, MachineInfo, type, ExecType, obj, method, message, infile, outfile);
        }

    }
}
