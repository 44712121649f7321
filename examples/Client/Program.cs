/*
 * Runs a console client that passes the first two command-line arguments to Set_Appserver and logs
 * in with the third. Only when the login returns zero does it go on to call several further
 * methods, printing each result.
 */
using System;
using KPnCppenBD;

namespace Client
{
    /// <summary>
    /// Plays the COM desktop client: Client.exe address:port service user
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KPnCppen lServidor = new KPnCppen();
            // Fewer than two arguments throw IndexOutOfRangeException here, and fewer than three
            // throw it at the login below.
            lServidor.Set_Appserver(args[0], args[1]);
            object lData_out;
            string lStError;
            int liResult = lServidor.ProgramLogin(new object[] { args[2] }, out lData_out, out lStError);
            Console.WriteLine("ProgramLogin: " + liResult + " " + lStError);
            if (liResult == 0)
            {
                Console.WriteLine("BuscarFechaServidor: " + lServidor.BuscarFechaServidor());
                lServidor.AsignaEmpresa(new object[] { "EMPRESA01" });
                liResult = lServidor.EjecutarSQL(new object[] { "SELECT 1" }, out lData_out, out lStError);
                // The cast throws InvalidCastException unless lData_out holds an object[], and the
                // cast of lRegistros to byte[] further down works the same way.
                Console.WriteLine("EjecutarSQL: " + liResult + " " + string.Join(" ", (object[])lData_out));
                int liErrores;
                int liRegistros;
                object lOwnerData = "";
                object lParams = DBNull.Value;
                lServidor.AS_ApplyUpdates("Clientes", new byte[] { 1, 2, 3 }, 0, out liErrores, ref lOwnerData);
                object lRegistros = lServidor.AS_GetRecords("Clientes", -1, out liRegistros, 0, null, ref lParams, ref lOwnerData);
                Console.WriteLine("AS_GetRecords: " + BitConverter.ToString((byte[])lRegistros));
            }
            lServidor.Dispose();
        }
    }
}
