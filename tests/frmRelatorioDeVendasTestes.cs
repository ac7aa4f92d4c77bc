/*
 * Drives the form's filter controls directly, without showing it, and checks which sales
 * RetornaDadosDoRelatorio returns and which names the Leave handlers write. Sales are reduced to
 * origin plus number and sorted, so the query's own order does not matter. xUnit creates one form
 * per test and disposes it through IDisposable.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace RelatorioDeVendas.Tests
{
    public class frmRelatorioDeVendasTestes : IDisposable
    {
        private frmRelatorioDeVendas objTela = new frmRelatorioDeVendas();

        public frmRelatorioDeVendasTestes()
        {
            BancoDeTeste.Preparar();
        }

        public void Dispose()
        {
            objTela.Dispose();
        }

        private string[] RetornaVendas()
        {
            return objTela.RetornaDadosDoRelatorio(false).Rows.Cast<DataRow>().Select(r => r["Origem"].ToString() + r["Venda"]).OrderBy(v => v).ToArray();
        }

        [Fact]
        public void CamposDaTela_FiltramOsRelatorios()
        {
            // With no date filter, November's PED106 is listed; the December range then leaves it
            // out.
            Assert.Equal(new[] { "ECO102", "PDV201", "PDV205", "PED101", "PED106" }, RetornaVendas());
            objTela.chkFiltrarPorData.Checked = true;
            objTela.dtpDaData.Value = new DateTime(2026, 12, 1);
            objTela.dtpAteData.Value = new DateTime(2026, 12, 31);
            Assert.Equal(new[] { "ECO102", "PDV201", "PDV205", "PED101" }, RetornaVendas());

            // Per these expectations, Televendas alone gives PED, E-commerce alone gives ECO and
            // Loja Física alone gives PDV.
            objTela.chkLojaFisica.Checked = false;
            objTela.chkEcommerce.Checked = false;
            Assert.Equal(new[] { "PED101" }, RetornaVendas());
            Assert.Equal(new[] { "2026-12-01" }, objTela.RetornaDadosDoRelatorio(true).Rows.Cast<DataRow>().Select(r => r["DataFinalizacao"].ToString()).ToArray());
            objTela.chkTelevendas.Checked = false;
            objTela.chkEcommerce.Checked = true;
            Assert.Equal(new[] { "ECO102" }, RetornaVendas());
            objTela.chkEcommerce.Checked = false;
            objTela.chkLojaFisica.Checked = true;
            Assert.Equal(new[] { "PDV201", "PDV205" }, RetornaVendas());
            // All channels are switched back on so the later filters start from the full list.
            objTela.chkTelevendas.Checked = true;
            objTela.chkEcommerce.Checked = true;

            objTela.chkSomenteNFE.Checked = true;
            // NF-e only keeps PDV201, with NFC-e 7001, and PED101, with NF-e 5001.
            Assert.Equal(new[] { "PDV201", "PED101" }, RetornaVendas());
            objTela.chkSomenteNFE.Checked = false;
            // Operation 2 belongs only to ECO102, and the trimmed " 1 " selects company 1's sales.
            objTela.txtOperacoes.Text = "2";
            Assert.Equal(new[] { "ECO102" }, RetornaVendas());
            objTela.txtOperacoes.Text = "";
            objTela.txtEmpresas.Text = " 1 ";
            Assert.Equal(new[] { "PDV201", "PDV205", "PED101" }, RetornaVendas());
            objTela.txtEmpresas.Text = "";
            objTela.txtVendedor.Text = "2";
            Assert.Equal(new[] { "ECO102" }, RetornaVendas());
            // 0 counts as no seller, so only the client 1 filter applies here.
            objTela.txtVendedor.Text = "0";
            objTela.txtCliente.Text = "1";
            Assert.Equal(new[] { "PDV201", "PDV205", "PED101" }, RetornaVendas());

            // A list item that is not a number makes both queries throw ArgumentException.
            objTela.txtEmpresas.Text = "1,x";
            Assert.Throws<ArgumentException>(() => objTela.RetornaDadosDoRelatorio(false));
            Assert.Throws<ArgumentException>(() => objTela.RetornaDadosDoRelatorio(true));
        }

        [Fact]
        public void CodigosDeClienteEVendedor_MostramONomeAoSairDoCampo()
        {
            objTela.txtCliente.Text = "2";
            objTela.txtCliente_Leave(null, EventArgs.Empty);
            objTela.txtVendedor.Text = "1";
            objTela.txtVendedor_Leave(null, EventArgs.Empty);
            Assert.Equal("CLIENTE DOIS", objTela.lblNomeCliente.Text);
            Assert.Equal("VENDEDOR UM", objTela.lblNomeVendedor.Text);

            // Code 99 matches no row, so both labels are cleared.
            objTela.txtCliente.Text = "99";
            objTela.txtCliente_Leave(null, EventArgs.Empty);
            objTela.txtVendedor.Text = "99";
            objTela.txtVendedor_Leave(null, EventArgs.Empty);
            Assert.Equal("", objTela.lblNomeCliente.Text);
            Assert.Equal("", objTela.lblNomeVendedor.Text);
        }
    }
}
