/*
 * Checks the data class's three queries against the fixed data set: which sales the per-sale query
 * keeps and their column values, the daily query's sums per day, and the permission lookup. Each
 * test gets a new instance, so Preparar reloads the tables first.
 */
using System;
using System.Data;
using System.Linq;
using dllConexao;
using Xunit;

namespace RelatorioDeVendas.Tests
{
    public class RelatorioDeVendas_DBTestes
    {
        private RelatorioDeVendas_DB objRelatorioDeVendasDB = new RelatorioDeVendas_DB();

        public RelatorioDeVendas_DBTestes()
        {
            BancoDeTeste.Preparar();
        }

        [Fact]
        public void RelatorioDeVendas_TrazPedEcoEPdvComSeusValoresEDeixaForaOsDemais()
        {
            DataTable DT = new DataTable();
            objRelatorioDeVendasDB.RetornaRelatorioDeVendas(ref DT, true, new DateTime(2026, 12, 1), new DateTime(2026, 12, 31), "", "", 0, 0, true, true, true, false);

            // The order is checked exactly, and it is not by date alone: ECO 102 of day 2 comes
            // after PED 101 of day 1.
            Assert.Equal(new[] { "PDV205", "PDV201", "PED101", "ECO102" }, DT.Rows.Cast<DataRow>().Select(r => r["Origem"].ToString() + r["Venda"]).ToArray());
            DataRow objPed = DT.Rows[2];
            // Sale 95 is 100 less 5 returned, products 110 is value + 10, freight to credit are
            // the literals 1 to 6, and the client code is expected as text.
            Assert.Equal(new object[] { 95.0, 110.0, 1.0, 2.0, 3.0, 4.0, 5.0, 6.0, 5001, "1", "CLIENTE UM", "VENDEDOR UM" },
                         new[] { "ValorVenda", "ValorProduto", "ValorFrete", "OutrasDespesas", "ST", "ValorDesconto", "Devolucao", "Credito", "NFe", "CodCliente", "Cliente", "Vendedor" }
                         .Select(c => objPed[c] is long ? Convert.ToInt32(objPed[c]) : objPed[c]).ToArray());
            // Parsing the text keeps the check independent of the column's type.
            Assert.Equal(new DateTime(2026, 12, 1, 10, 0, 0), DateTime.Parse(objPed["DataFinalizacao"].ToString()));
            DataRow objPdv = DT.Rows[1];
            // ST is expected to be 0 because the counter-sale insert sets no ST value.
            Assert.Equal(new[] { 50.0, 55.0, 5.0, 0.0 }, new[] { "ValorVenda", "ValorProduto", "ValorDesconto", "ST" }.Select(c => Convert.ToDouble(objPdv[c])).ToArray());
            Assert.Equal("7001", objPdv["NFe"].ToString());
        }

        [Fact]
        public void RelatorioDeVendasDiarias_UmaLinhaPorDiaComAsSomasDoDia()
        {
            // A second day-1 order, value 30 at 18:00, checks that two sales on one day are
            // summed.
            BancoDeTeste.InserirPedido(107, "", new DateTime(2026, 12, 1, 18, 0, 0), 30, 0);
            DataTable DT = new DataTable();
            objRelatorioDeVendasDB.RetornaRelatorioDeVendasDiarias(ref DT, true, new DateTime(2026, 12, 1), new DateTime(2026, 12, 31), "", "", 0, 0, true, true, true, false);

            // Days come as yyyy-MM-dd text, newest first.
            Assert.Equal(new[] { "2026-12-02", "2026-12-01" }, DT.Rows.Cast<DataRow>().Select(r => r["DataFinalizacao"].ToString()).ToArray());
            // Day 2: ECO 102 (200 - 5 returned) plus PDV 201 and 205 (50 + 20). Day 1: PED 101 and 107 (100 + 30 - 2 x 5 returned).
            Assert.Equal(new[] { 265.0, 120.0 }, DT.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["ValorVenda"])).ToArray());
            // Day 2 is ECO 102 plus PDV 201 and 205, and day 1 is PED 101 and 107. Only orders
            // carry the returned 5 and the cost 7, so the counter sales add only to products and
            // discount.
            Assert.Equal(new[] { 210.0 + 55 + 25, 110.0 + 40 }, DT.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["ValorProduto"])).ToArray());
            Assert.Equal(new[] { 4.0 + 5 + 5, 4.0 + 4 }, DT.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["ValorDesconto"])).ToArray());
            Assert.Equal(new[] { 5.0, 5.0 + 5 }, DT.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["Devolucao"])).ToArray());
            Assert.Equal(new[] { 7.0, 7.0 + 7 }, DT.Rows.Cast<DataRow>().Select(r => Convert.ToDouble(r["Custo"])).ToArray());
        }

        [Fact]
        public void VerificaSeUsuarioTemPermissao_SoParaOUsuarioComAPermissaoDoPrograma()
        {
            // Permission 1 is ACESSAR and 2 is EXCLUIR for the same program; @p0 is used for both
            // rows.
            BancoDeTeste.Executar("INSERT INTO permissao (per_codigo_IN, per_programa_CH, per_referencia_CH) VALUES (1, @p0, @p1), (2, @p0, @p2)", "frmRelatorioDeVendas", "ACESSAR", "EXCLUIR");
            // The configured user gets permission 1 and user 8 only permission 2, so only the
            // first check below should pass; user 9 has no rows.
            BancoDeTeste.Executar("INSERT INTO permissaosusuario (pus_usuario_IN, pus_permissao_IN) VALUES (@p0, 1), (8, 2)", Ambiente.ObterInstancia().CodigoUsuario);

            Assert.True(objRelatorioDeVendasDB.VerificaSeUsuarioTemPermissao(Ambiente.ObterInstancia().CodigoUsuario, "frmRelatorioDeVendas", "ACESSAR"));
            Assert.False(objRelatorioDeVendasDB.VerificaSeUsuarioTemPermissao(8, "frmRelatorioDeVendas", "ACESSAR"));
            Assert.False(objRelatorioDeVendasDB.VerificaSeUsuarioTemPermissao(9, "frmRelatorioDeVendas", "ACESSAR"));
        }
    }
}
