// Plays the part of the desktop client that creates KGnModul through COM.
// Arguments: net.tcp address of the application server, user, password, company.
using System;
using KGnModulBD;

class Program
{
    static void Main(string[] args)
    {
        using (var modul = new KGnModul())
        {
            modul.Set_Appserver(args[0], "");

            object dataOut;
            string error;
            int login = modul.ProgramLogin(new object[] { args[1], args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + login);
            if (login == 1)
            {
                Console.WriteLine(error);
                return;
            }

            Console.WriteLine("BuscarFechaServidor: " + modul.BuscarFechaServidor());
            modul.AsignaEmpresa(new object[] { args[3] });

            object generic;
            int count = modul.Generic(new object[] { "uno", 2 }, out generic);
            Console.WriteLine("Generic: " + count + " -> " + string.Join(", ", (object[])generic));
        }
    }
}
