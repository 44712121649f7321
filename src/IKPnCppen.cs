/*
 * Declares the COM-visible interface, under a fixed GUID, through which COM clients reach
 * KPnCppen: choosing the server, logging in, generic and SQL requests, reading the server date and
 * the other application calls forwarded to WCF.
 */
using System;
using System.Runtime.InteropServices;

namespace KPnCppenBD
{
    [Guid("74C4FD57-3592-476A-81B2-C3BFE1387084"), ComVisible(true)]
    public interface IKPnCppen
    {
        void Set_Appserver(string pStDireccion, string pStServicio);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(Object pDataIN, out Object pDataOUT, out String pStError);


    }

}
