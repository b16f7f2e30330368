using System;
using System.Collections.Generic;
using System.IO;

namespace VigiaKhipu
{
    /// <summary>
    /// Reads and writes the INI file VigiaKhipu.ini that sits beside the executable. Its section
    /// "Instancias" holds the monitor instance chosen on the Configuraciones tab.
    /// </summary>
    public class Config
    {
        private static readonly string ruta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VigiaKhipu.ini");

        /// <summary>
        /// Returns the stored instance ("0" to "9"), or null when none is stored.
        /// </summary>
        public string validaConfExits()
        {
            string instancia = ReadValue("Instancias", "instancia");
            return string.IsNullOrEmpty(instancia) ? null : instancia;
        }

        /// <summary>
        /// Returns the value of the key in the section, or null when either is missing.
        /// </summary>
        public static string ReadValue(string seccion, string clave)
        {
            string actual = null;
            foreach (string linea in File.Exists(ruta) ? File.ReadAllLines(ruta) : new string[0])
            {
                string texto = linea.Trim();
                if (texto.StartsWith("[") && texto.EndsWith("]"))
                {
                    actual = texto.Substring(1, texto.Length - 2);
                }
                else if (actual == seccion && texto.StartsWith(clave + "="))
                {
                    return texto.Substring(clave.Length + 1).Trim();
                }
            }
            return null;
        }

        /// <summary>
        /// Sets the key in the section, adding the key or the section when missing.
        /// </summary>
        public void WriteValue(string seccion, string clave, string valor)
        {
            List<string> lineas = new List<string>(File.Exists(ruta) ? File.ReadAllLines(ruta) : new string[0]);
            int inicio = lineas.FindIndex(l => l.Trim() == "[" + seccion + "]");
            if (inicio < 0)
            {
                lineas.Add("[" + seccion + "]");
                inicio = lineas.Count - 1;
            }

            int fin = lineas.FindIndex(inicio + 1, l => l.Trim().StartsWith("["));
            if (fin < 0) fin = lineas.Count;

            int indice = lineas.FindIndex(inicio + 1, fin - inicio - 1, l => l.Trim().StartsWith(clave + "="));
            if (indice >= 0)
            {
                lineas[indice] = clave + "=" + valor;
            }
            else
            {
                lineas.Insert(fin, clave + "=" + valor);
            }

            File.WriteAllLines(ruta, lineas);
        }

        /// <summary>
        /// Connection settings of the database (section "BaseDatos") and of the movements web
        /// service (section "Servicio"), read once.
        /// </summary>
        public static class ConfiguracionGlobal
        {
            public static string contraseña = ReadValue("BaseDatos", "contraseña");

            // Data Source of the SQL Server, such as "127.0.0.1,14330".
            public static string instancia = ReadValue("BaseDatos", "instancia");

            public static string bd = ReadValue("BaseDatos", "bd");

            public static string usuario = ReadValue("BaseDatos", "usuario");

            // Base address of the movements web service, such as "http://127.0.0.1:5080/api/".
            public static string servicio = ReadValue("Servicio", "url");
        }
    }
}
