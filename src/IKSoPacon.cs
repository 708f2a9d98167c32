/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients call to pick
 * the server, log in, run generic requests and SQL, read the server date and do related work.
 * KSoPacon implements it by forwarding each call over WCF.
 */
using System;
using System.Runtime.InteropServices;


namespace KSoPaconBD
{
    [Guid("5301FE53-5DEE-4185-84D8-8045F36C41E6"), ComVisible(true)]
    public interface IKSoPacon
    {
        void Set_Appserver(string valueA, string valueB);
        
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);
      
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

    }
}
