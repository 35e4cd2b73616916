// Stand-in for the application server: hosts the IKBpPremiWCF service over net.tcp and answers
// each call from what it received, printing one line per call.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KBpPremiBD.ServiceReference;

namespace AppServer
{
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
	public class AppServer : IKBpPremiWCF
	{
		private static int logins;
		private List<string> providers = new List<string>();

		public static void Main(string[] args)
		{
			Open(args[0], args[1]);
			Console.WriteLine("listening at net.tcp://" + args[0] + "/" + args[1]);
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Hosts the service at net.tcp://address/service, the address ServiceWrapper builds.
		/// </summary>
		public static ServiceHost Open(string address, string service)
		{
			ServiceHost host = new ServiceHost(typeof(AppServer));
			host.AddServiceEndpoint(typeof(IKBpPremiWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://" + address + "/" + service);
			host.Open();
			return host;
		}

		private static void Log(string operation, params object[] args)
		{
			Console.WriteLine(operation + Text(args));
		}

		private static string Text(object value)
		{
			object[] items = value as object[];
			if (items == null)
				return value == null ? "null" : value is string ? "\"" + value + "\"" : value.ToString();
			return "[" + string.Join(", ", Array.ConvertAll(items, Text)) + "]";
		}

		private static void Require(object value, string what)
		{
			if (string.IsNullOrEmpty(Convert.ToString(value)))
				throw new FaultException(what + " is empty");
		}

		private void Provider(string name)
		{
			Require(name, "provider name");
			if (!providers.Contains(name))
				providers.Add(name);
		}

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
		{
			Log("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
			Provider(ProviderName);
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
		{
			Log("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
			Provider(ProviderName);
			RecsOut = Params.Length;
			return Text(new object[] { ProviderName, CommandText, Params });
		}

		public object AS_DataRequest(string ProviderName, object[] Data)
		{
			Log("AS_DataRequest", ProviderName, Data);
			Provider(ProviderName);
			return Text(new object[] { ProviderName, Data });
		}

		public object AS_GetProviderNames()
		{
			Log("AS_GetProviderNames");
			return string.Join(",", providers);
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData)
		{
			Log("AS_GetParams", ProviderName, OwnerData);
			Provider(ProviderName);
			return Text(new object[] { ProviderName, OwnerData });
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
		{
			Log("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
			Provider(ProviderName);
			return Text(new object[] { ProviderName, Row, RequestType, OwnerData });
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
		{
			Log("AS_Execute", ProviderName, CommandText, Params, OwnerData);
			Provider(ProviderName);
			Params = "ran " + CommandText;
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Log("ProgramLogin", pDataIN);
			pDataOUT = new object[0];
			pStError = "";
			if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
				pStError = "user is empty";
			else if (string.IsNullOrEmpty(Convert.ToString(pDataIN[1])))
				pStError = "password is empty";
			else
			{
				pDataOUT = new object[] { pDataIN[0], Interlocked.Increment(ref logins) };
				return 0;
			}
			return 1;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT)
		{
			Log("Generic", pDataIN);
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor()
		{
			Log("BuscarFechaServidor");
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg)
		{
			Log("ActualizarSalidas", pStCodProg);
			Require(pStCodProg, "program code");
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
		{
			Log("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
			pDataOUT = Array.ConvertAll(pArrPrograma, program => (object)(program + "?" + pStParams));
		}

		public int GenerarRMT(object[] pDataIN)
		{
			Log("GenerarRMT", pDataIN);
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN)
		{
			Log("AsignaEmpresa", pDataIN);
			Require(pDataIN[0], "company code");
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
		{
			Log("EjecutarSQL", pDataIN);
			pDataOUT = pDataIN;
			pStError = "";
			if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
			{
				pStError = "SQL text is empty";
				return 1;
			}
			return pDataIN.Length;
		}
	}
}
