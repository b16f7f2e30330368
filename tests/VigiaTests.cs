/*
 * Checks the main form's window, its tabs and start button, and the refusal to start without an
 * instance. It also covers the monitor/normal view toggle, the close confirmation that depends on
 * the start button's text, and the Rut.ValidaRut rule.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VigiaKhipu.Util;
using Xunit;

namespace VigiaKhipu.Tests
{
    public class VigiaTests
    {
        [Fact]
        public void LaVentanaAbreConSusPestanasYElLog()
        {
            Ui.ConVigia(vigia =>
            {
                Assert.True(vigia.Visible);
                Assert.Equal("VIGIA KHIPU", vigia.Text);
                TabControl pestanas = Ui.Campo<TabControl>(vigia, "tcPrincipal");
                Assert.Equal(new[] { "Principal", "Configuraciones" }, pestanas.TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.True(Ui.Campo<RichTextBox>(vigia, "rtbPrinLog").Visible);
                Assert.Equal("Iniciar", Ui.Campo<Button>(vigia, "btnPrinIniciar").Text);
            });
        }

        [Fact]
        public void IniciarSinInstanciaAvisaYNoArranca()
        {
            // With no stored instance, Iniciar must show one warning and leave the button as it
            // was.
            new Config().WriteValue("Instancias", "instancia", "");
            Ui.ConVigia(vigia =>
            {
                Button iniciar = Ui.Campo<Button>(vigia, "btnPrinIniciar");
                // Pumping for a second lets the box open, so Responder can read it and close it.
                var textos = Ui.Responder(DialogResult.OK, () => { iniciar.PerformClick(); Ui.Esperar(() => false, 1); });
                Assert.Single(textos);
                Assert.Contains("Debe seleccionar una instancia", textos[0]);
                Assert.Equal("Iniciar", iniciar.Text);
            });
        }

        [Fact]
        public void ModoMonitorYModoNormal()
        {
            Ui.ConVigia(vigia =>
            {
                Button modo = Ui.Campo<Button>(vigia, "btnPrinModoMonitor");
                // panel13 is 90 high in monitor view and 400 in normal view. After both clicks the
                // form measures 1000×700.
                Panel pestanas = Ui.Campo<Panel>(vigia, "panel13");
                modo.PerformClick();
                Assert.Equal(("Modo Normal", 90), (modo.Text, pestanas.Height));
                modo.PerformClick();
                Assert.Equal(("Modo Monitor", 400), (modo.Text, pestanas.Height));
                Assert.Equal(new Size(1000, 700), vigia.Size);
            });
        }

        [Fact]
        public void CerrarPreguntaEnReposoYSeNiegaEnMarcha()
        {
            Ui.ConVigia(vigia =>
            {
                var textos = Ui.Responder(DialogResult.No, vigia.Close);
                Assert.Equal(new[] { "¿Está seguro que desea cerrar?" }, textos);
                Assert.True(vigia.Visible);

                // Only the button text changes here, and the close check goes by that text.
                Ui.Campo<Button>(vigia, "btnPrinIniciar").Text = "Detener";
                textos = Ui.Responder(DialogResult.OK, vigia.Close);
                Assert.Contains("El vigia se encuentra en uso", textos.Single());
                Assert.True(vigia.Visible);

                Ui.Campo<Button>(vigia, "btnPrinIniciar").Text = "Iniciar";
                // Answering Yes to the single question closes and hides the form.
                textos = Ui.Responder(DialogResult.Yes, vigia.Close);
                Assert.Single(textos);
                Assert.False(vigia.Visible);
            });
        }

        /// <summary>
        /// A rut is valid with or without dots and with a lowercase k. A wrong check digit (6 for
        /// 5) or a letter in the body fails.
        /// </summary>
        [Theory]
        [InlineData("12.345.678-5", true)]
        [InlineData("123456785", true)]
        [InlineData("10.000.013-k", true)]
        [InlineData("76000000-0", true)]
        [InlineData("12.345.678-6", false)]
        [InlineData("12.3A5.678-5", false)]
        public void ReglaDelRut(string rut, bool valido)
        {
            Assert.Equal(valido, Rut.ValidaRut(rut));
        }
    }
}
