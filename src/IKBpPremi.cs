/*
 * Declares the COM-visible contract that KBpPremi implements under a fixed GUID. It covers setting
 * the endpoint, logging in, and forwarding calls whose array payloads cross COM as untyped object
 * values and out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace KBpPremiBD
{
	[ComVisible(true)]
	[Guid("D64D1CF7-F6AD-4A60-BE28-B34808104399")]
	public interface IKBpPremi 
	{
		void Set_Appserver(string address, string service);
		int ProgramLogin(object p_data_in, out object p_data_out,out	string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);

	}

	
}
