using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VigiaKhipu.Tests
{
    /// <summary>
    /// Drives the real form on a UI thread of its own, and answers the modal message boxes it shows.
    /// </summary>
    static class Ui
    {
        // Mono's Windows Forms marshals to the first UI thread it saw, so every form of the tests
        // lives on this one thread, which runs one test body at a time.
        static readonly BlockingCollection<Action> trabajos = new BlockingCollection<Action>();
        static readonly Thread hiloUi = IniciarHiloUi();

        static Thread IniciarHiloUi()
        {
            Thread hilo = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action trabajo in trabajos.GetConsumingEnumerable()) trabajo();
            }) { IsBackground = true };
            hilo.SetApartmentState(ApartmentState.STA);
            hilo.Start();
            return hilo;
        }

        /// <summary>Runs the body on the UI thread with the form the program creates.</summary>
        public static void ConVigia(Action<Vigia> cuerpo)
        {
            Exception error = null;
            Action trabajo = () =>
            {
                Vigia vigia = new Vigia();
                try
                {
                    vigia.Show();
                    Application.DoEvents();
                    cuerpo(vigia);
                }
                catch (Exception ex) { error = ex; }
                finally { vigia.Dispose(); }
            };
            if (Thread.CurrentThread == hiloUi)
            {
                trabajo();
            }
            else
            {
                using (ManualResetEventSlim hecho = new ManualResetEventSlim())
                {
                    trabajos.Add(() => { trabajo(); hecho.Set(); });
                    Assert.True(hecho.Wait(TimeSpan.FromMinutes(5)), "UI thread timed out");
                }
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>A control or field of the form, by its name in the designer.</summary>
        public static T Campo<T>(object objeto, string nombre)
        {
            return (T)objeto.GetType().GetField(nombre, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(objeto);
        }

        /// <summary>
        /// Runs the action while every message box that opens is read and answered; returns the
        /// texts of the boxes in the order they were shown.
        /// </summary>
        public static List<string> Responder(DialogResult respuesta, Action accion)
        {
            List<string> textos = new List<string>();
            FieldInfo texto = typeof(MessageBox).GetNestedType("MessageBoxForm", BindingFlags.NonPublic)
                .GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            using (System.Windows.Forms.Timer reloj = new System.Windows.Forms.Timer { Interval = 50 })
            {
                reloj.Tick += (s, e) =>
                {
                    foreach (Form caja in Application.OpenForms.Cast<Form>().Where(f => f.GetType() == texto.DeclaringType).ToList())
                    {
                        textos.Add((string)texto.GetValue(caja));
                        caja.DialogResult = respuesta;
                    }
                };
                reloj.Start();
                accion();
            }
            return textos;
        }

        /// <summary>Pumps the message loop until the condition holds or the seconds run out.</summary>
        public static bool Esperar(Func<bool> condicion, double segundos = 10)
        {
            DateTime limite = DateTime.Now.AddSeconds(segundos);
            while (!condicion())
            {
                if (DateTime.Now > limite) return false;
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
