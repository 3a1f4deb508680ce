/*
 * Declares the COM-visible interface through which clients reach KNmNcipr's login, generic
 * request, server date and SQL operations.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmNciprBD
{
    /// <summary>
    /// The fixed Guid identifies the interface to COM clients. As a dual interface, its member
    /// order sets the vtable layout.
    /// </summary>
    [ComVisible(true)]
    [Guid("900F6B9F-5A49-4DA8-ADC3-B7AED4B4444A")]
    public interface IKNmNcipr
    {
        void Set_Appserver(string host, string port);

        int ProgramLogin(object p_data_in,
                         out object p_data_out,
                         out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(Object pArrPrograma, String pStParams, String pStTipUsua, String pStCodUsua, out Object pDataOUT);

        int GenerarRMT(Object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
