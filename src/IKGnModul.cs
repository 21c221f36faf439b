/*
 * Defines the COM-visible contract that KGnModul implements by forwarding each call to a WCF
 * channel, casting object arguments to object arrays. Call Set_Appserver first and then
 * ProgramLogin, because a reconnect replays both.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;

namespace KGnModulBD
{
    #region Code

    [Guid("EEEAF265-A856-497D-B774-B5F84AEC969D")]
    [ComVisible(true)]
    public interface IKGnModul
    {
        #region Cliente

        /// <summary>
        /// Until this is called the channel is null, so every other member fails.
        /// </summary>
        void Set_Appserver(string valueA, string valueB);

        #endregion Cliente

        #region IKGnModul Members

        /// <summary>
        /// Returns 1 with error text on a rejected login or a lost connection.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

        #endregion IKGnModul Members
    }
    #endregion Code
}
