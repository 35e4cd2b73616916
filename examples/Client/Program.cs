using System;
using System.Runtime.InteropServices;
using KBpPremiBD;

namespace Client
{
	/// <summary>
	/// Does a COM client's part: creates KBpPremi, connects, logs in, asks the server's date and
	/// runs one SQL text. Arguments: address service user password sql.
	/// </summary>
	public class Program
	{
		public static void Main(string[] args)
		{
			KBpPremi premi = new KBpPremi();
			try
			{
				premi.Set_Appserver(args[0], args[1]);
				object dataOut;
				string error;
				int result = premi.ProgramLogin(new object[] { args[2], args[3] }, out dataOut, out error);
				Console.WriteLine("ProgramLogin: " + result + " " + Text(dataOut) + " " + error);
				Console.WriteLine("BuscarFechaServidor: " + premi.BuscarFechaServidor());
				result = premi.EjecutarSQL(new object[] { args[4] }, out dataOut, out error);
				Console.WriteLine("EjecutarSQL: " + result + " " + Text(dataOut) + " " + error);
			}
			catch (COMException e)
			{
				Console.WriteLine("COMException: " + e.Message);
			}
			finally
			{
				premi.Dispose();
			}
		}

		private static string Text(object value)
		{
			object[] items = value as object[];
			return items == null ? Convert.ToString(value) : "[" + string.Join(", ", items) + "]";
		}
	}
}
