/*
 * End-to-end checks of the two PDF reports. Each test loads the fixed data set, queries the data
 * class for December with all channels, writes the report and checks the text that pdftotext
 * extracts. They cover page numbering over several pages, totals, an empty result, running from
 * another working directory, and the company header with a logo chosen by abbreviation.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace RelatorioDeVendas.Tests
{
    public class RelatorioDeVendasPDFTestes
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the constructor reloads the tables before
        /// every test.
        /// </summary>
        private RelatorioDeVendas_DB objRelatorioDeVendasDB = new RelatorioDeVendas_DB();
        private RelatorioDeVendasPDF objRelatorioDeVendasPDF = new RelatorioDeVendasPDF();

        public RelatorioDeVendasPDFTestes()
        {
            BancoDeTeste.Preparar();
        }

        /// <summary>
        /// Only the start date and the kind of query vary: the end is 2026-12-31, the lists are
        /// empty, seller and client are 0, all channels are on and NF-e only is off.
        /// </summary>
        private DataTable RetornaVendas(bool pDiarias, DateTime pDaData)
        {
            DataTable DT = new DataTable();
            if (pDiarias)
                objRelatorioDeVendasDB.RetornaRelatorioDeVendasDiarias(ref DT, true, pDaData, new DateTime(2026, 12, 31), "", "", 0, 0, true, true, true, false);
            else
                objRelatorioDeVendasDB.RetornaRelatorioDeVendas(ref DT, true, pDaData, new DateTime(2026, 12, 31), "", "", 0, 0, true, true, true, false);
            return DT;
        }

        [Fact]
        public void GerarRelatorioDeVendas_NumeraCadaPaginaEImprimeAsVendasEOsTotais()
        {
            // Sixty extra day-3 orders of value 1 push the per-sale report past one page; each
            // adds products 11 and a sale value of 1 - 5 = -4.
            for (int i = 1; i <= 60; i++)
                BancoDeTeste.InserirPedido(1000 + i, "", new DateTime(2026, 12, 3, 8, 0, 0), 1, 0);
            DataTable DT = RetornaVendas(false, new DateTime(2026, 12, 1));

            string[] Paginas = BancoDeTeste.GerarELerPdf(() => objRelatorioDeVendasPDF.GerarRelatorioDeVendas(DT), "RV_");

            Assert.True(Paginas.Length > 1);
            // Page i shows i+1 over the count, so with three pages the second must contain 2/3.
            for (int i = 0; i < Paginas.Length; i++)
                Assert.Contains((i + 1) + "/" + Paginas.Length, Paginas[i]);
            string strTexto = string.Join("\n", Paginas);
            Assert.Contains("RELATÓRIO DE VENDAS", Paginas[0]);
            // The expected date and currency texts use the current culture, so they match only if
            // the report formats with the same culture.
            Assert.Contains(new DateTime(2026, 12, 1, 10, 0, 0).ToString(), strTexto);
            Assert.Contains("5001", strTexto);
            Assert.Contains("PDV", strTexto);
            Assert.Contains("ECO", strTexto);
            // Totals: products 110 + 210 + 55 + 25 + 60 x 11, sale 95 + 195 + 50 + 20 + 60 x (1 - 5).
            Assert.Contains((400.0 + 660).ToString("C"), strTexto);
            Assert.Contains((360.0 - 240).ToString("C"), strTexto);
        }

        [Fact]
        public void GerarRelatorioDeVendasDiarias_ImprimeUmaLinhaPorDiaEOsTotais()
        {
            string[] Paginas = BancoDeTeste.GerarELerPdf(() => objRelatorioDeVendasPDF.GerarRelatorioDeVendasDiarias(RetornaVendas(true, new DateTime(2026, 12, 1))), "RVD_");

            // The daily report fits on one page, whose last text line must be exactly 1/1.
            Assert.Equal("1/1", Paginas.Single().Trim().Split('\n').Last().Trim());
            Assert.Contains("RELATÓRIO DE VENDAS DIÁRIAS", Paginas[0]);
            Assert.Contains(new DateTime(2026, 12, 2).ToShortDateString(), Paginas[0]);
            Assert.Contains(new DateTime(2026, 12, 1).ToShortDateString(), Paginas[0]);
            // Day 2 sums to 265 (195 + 50 + 20), and the grand total adds day 1's 95 to reach 360.
            Assert.Contains(265.0.ToString("C"), Paginas[0]);
            Assert.Contains((265.0 + 95).ToString("C"), Paginas[0]);
        }

        [Fact]
        public void RelatoriosSemVendas_TrazemCabecalhoETotaisZerados()
        {
            // A start of 2026-12-31 matches no sale in the data set, so both reports come out
            // empty.
            string[] Vendas = BancoDeTeste.GerarELerPdf(() => objRelatorioDeVendasPDF.GerarRelatorioDeVendas(RetornaVendas(false, new DateTime(2026, 12, 31))), "RV_");
            string[] Diarias = BancoDeTeste.GerarELerPdf(() => objRelatorioDeVendasPDF.GerarRelatorioDeVendasDiarias(RetornaVendas(true, new DateTime(2026, 12, 31))), "RVD_");

            foreach (string strPagina in new[] { Vendas.Single(), Diarias.Single() })
            {
                Assert.Contains("Devolvido", strPagina);
                Assert.Contains("Totais:", strPagina);
                // Splitting on the zero currency text yields one more part than there are zeros,
                // so 9 parts mean exactly 8 zero totals.
                Assert.Equal(8, strPagina.Split(new[] { 0.0.ToString("C") }, StringSplitOptions.None).Length - 1);
            }
        }

        [Fact]
        public void Relatorios_GeradosDeUmaPastaLogoAbaixoDaRaiz()
        {
            // The relative report folder is rebuilt under /tmp with the default logo, so the
            // reports and GerarELerPdf both work there once the directory changes.
            string strPastaAnterior = Environment.CurrentDirectory;
            Directory.CreateDirectory("/tmp/" + BancoDeTeste.strPastaRelatorios);
            File.Copy(BancoDeTeste.strPastaRelatorios + "Logo.png", "/tmp/" + BancoDeTeste.strPastaRelatorios + "Logo.png", true);
            Environment.CurrentDirectory = "/tmp";
            try
            {
                Assert.Contains("Totais:", BancoDeTeste.GerarELerPdf(() => objRelatorioDeVendasPDF.GerarRelatorioDeVendas(RetornaVendas(false, new DateTime(2026, 12, 1))), "RV_")[0]);
                Assert.Contains("Totais:", BancoDeTeste.GerarELerPdf(() => objRelatorioDeVendasPDF.GerarRelatorioDeVendasDiarias(RetornaVendas(true, new DateTime(2026, 12, 1))), "RVD_")[0]);
            }
            finally
            {
                // Restored in finally so a failure does not leave later tests in /tmp; deleting
                // /tmp/C: removes the whole copied tree.
                Environment.CurrentDirectory = strPastaAnterior;
                Directory.Delete("/tmp/C:", true);
            }
        }

        [Fact]
        public void Cabecalho_TrazOsDadosDaEmpresaEUsaOLogoDaAbreviatura()
        {
            // TST is company 1's abbreviation, so this copy makes the data class pick a company
            // logo instead of the default one.
            string strLogoDaEmpresa = BancoDeTeste.strPastaRelatorios + "Logo_TST.png";
            File.Copy(BancoDeTeste.strPastaRelatorios + "Logo.png", strLogoDaEmpresa, true);
            try
            {
                // The expected path uses backslashes even though the tests build the folder with
                // forward slashes.
                Assert.Equal(@"C:\Torvelia\Relatorios\Logo_TST.png", objRelatorioDeVendasDB.RetornaDiretorioLogoEmpresa());
                string strPagina = BancoDeTeste.GerarELerPdf(() => objRelatorioDeVendasPDF.GerarRelatorioDeVendas(RetornaVendas(false, new DateTime(2026, 12, 1))), "RV_")[0];

                Assert.Contains("LOJA TESTE", strPagina);
                Assert.Contains("CNPJ: 12.345.678/0001-90", strPagina);
                Assert.Contains("Rua A, 10, Centro, Curitiba, PR", strPagina);
                Assert.Contains("Usuário: TESTE", strPagina);
                Assert.Contains("V.9.9.9", strPagina);
            }
            finally
            {
                File.Delete(strLogoDaEmpresa);
            }
            // Once the company file is deleted, the default Logo.png is expected again.
            Assert.Equal(@"C:\Torvelia\Relatorios\Logo.png", objRelatorioDeVendasDB.RetornaDiretorioLogoEmpresa());
        }
    }
}
