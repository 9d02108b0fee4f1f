/*
 * COM-visible contract for the session operations that sit beside the Midas provider calls. Every
 * array travels as a plain object, and text errors come back through out strings. Its
 * implementation forwards each call to a remote service over a channel that Set_Appserver opens.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KNmRdepsBD
{
    [Guid("C8062ADB-ED65-4B78-9486-05C9C6DD6461")]
    [ComVisible(true)]
    public interface IKNmRdeps
    {
        void Set_Appserver(string pStServidor, string pStServicio);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        int GenericMethod(object pDataIn, out object pDataOut, out string pStError);

    }
}
