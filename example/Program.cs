// Plays the legacy COM client's part: creates KNmRdeps, logs in, and calls each member once.
using System;
using System.Runtime.InteropServices;
using KNmRdepsBD;

namespace Example
{
    class Program
    {
        /// <summary>
        /// Formats a value for printing. Object arrays, including nested ones, print recursively,
        /// so { 1, { 2 } } prints as "{ 1, { 2 } }"; other values go through Convert.ToString, so
        /// null prints as empty text.
        /// </summary>
        static string Text(object value)
        {
            object[] oArreglo = value as object[];
            return oArreglo == null ? Convert.ToString(value) : "{ " + string.Join(", ", Array.ConvertAll(oArreglo, Text)) + " }";
        }

        /// <summary>
        /// Only COMException is caught and printed with its message, so one failing member does not
        /// stop the calls after it; any other exception ends the program.
        /// </summary>
        static void Call(string name, Func<object> call)
        {
            try { Console.WriteLine(name + ": " + Text(call())); }
            catch (COMException e) { Console.WriteLine(name + ": " + e.Message); }
        }

        /// <summary>
        /// Expects at least four arguments: args[0] and args[1] go to Set_Appserver, args[2] and
        /// args[3] are the user and password.
        /// </summary>
        static int Main(string[] args)
        {
            KNmRdeps oServer = new KNmRdeps();
            oServer.Set_Appserver(args[0], args[1]);
            object oData;
            string stError;
            // Only a return of 1 counts as a failed login: its error text is printed and the exit
            // code is 1.
            if (oServer.ProgramLogin(new object[] { args[2], args[3] }, out oData, out stError) == 1)
            {
                Console.WriteLine(stError);
                return 1;
            }
            Console.WriteLine("ProgramLogin: " + Text(oData));

            // oParams and oOwner are passed by ref to several calls, so whatever one call writes
            // back is what the next call sends.
            object oParams = 5, oOwner = null;
            int iCount;
            Call("AsignaEmpresa", () => { oServer.AsignaEmpresa(new object[] { "01" }); return "ok"; });
            Call("BuscarFechaServidor", () => oServer.BuscarFechaServidor());
            Call("AS_GetRecords", () => oServer.AS_GetRecords("Empleados", 10, out iCount, 0, "SELECT * FROM EMPLEADOS", ref oParams, ref oOwner) + " RecsOut=" + iCount + " Params=" + Text(oParams));
            // DBNull is printed by name because Convert.ToString turns it into empty text.
            Call("AS_ApplyUpdates", () => { object oResult = oServer.AS_ApplyUpdates("Empleados", "delta", 0, out iCount, ref oOwner); return (oResult is DBNull ? "DBNull" : Text(oResult)) + " ErrorCount=" + iCount; });
            Call("AS_GetProviderNames", () => oServer.AS_GetProviderNames());
            Call("AS_GetParams", () => oServer.AS_GetParams("Empleados", ref oOwner));
            Call("AS_RowRequest", () => oServer.AS_RowRequest("Empleados", "fila", 1, ref oOwner));
            Call("AS_DataRequest", () => oServer.AS_DataRequest("Empleados", new object[] { "dato" }));
            Call("AS_Execute", () => { oServer.AS_Execute("Empleados", "UPDATE EMPLEADOS", ref oParams, ref oOwner); return "OwnerData=" + oOwner; });
            Call("Generic", () => oServer.Generic(new object[] { "a", "b" }, out oData) + " " + Text(oData));
            Call("GenericMethod", () => oServer.GenericMethod(new object[] { "metodo" }, out oData, out stError) + " " + Text(oData));
            Call("EjecutarSQL", () => oServer.EjecutarSQL(new object[] { "SELECT 1" }, out oData, out stError) + " " + Text(oData) + " " + stError);
            Call("BuscarPathProgramaArreglo", () => { oServer.BuscarPathProgramaArreglo(new object[] { "NOMINA" }, "param", "A", "U01", out oData); return oData; });
            Call("GenerarRMT", () => oServer.GenerarRMT(new object[] { "archivo1", "archivo2" }));
            Call("ActualizarSalidas", () => { oServer.ActualizarSalidas("NOMINA"); return "ok"; });
            // Last use of oServer; no call follows Dispose.
            oServer.Dispose();
            return 0;
        }
    }
}
