using System;
using System.Windows.Forms;

namespace VigiaKhipu
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada: abre la ventana principal del vigia.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Vigia());
        }
    }
}
