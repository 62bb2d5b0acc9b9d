/*
 * Declares, under a fixed Guid, the COM-visible contract that KWfNtare implements: channel setup,
 * login and the business calls, each taking COM variants as object. The AS_ data-provider methods
 * come from the class's other interface, not from this one.
 */
using System;
using System.Runtime.InteropServices;

namespace KWfNtareBD
{
    [ComVisible(true)]
    [Guid("7F2CD0D4-E485-4802-95DA-37DA2DE228E6")]
    public interface IKWfNtare
    {
        void Set_Appserver(String pStServidor, String pStPuerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua,
                           string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int BorrarNM_AUSEN(object pDataIN, out object pDataOUT, out string pError);
    }
}
