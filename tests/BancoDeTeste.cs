/*
 * Test helpers that work on the test database directly through MySqlConnector and read back the
 * PDFs the reports write. Executar runs one statement with positional parameters. Preparar uses it
 * to wipe the tables and load a fixed data set, and InserirPedido and InserirVendaBalcao add
 * single sales whose other values are derived from the given ones. GerarELerPdf runs a report,
 * takes the newest file with the given prefix in the report folder and turns it into per-page text
 * with the external pdftotext tool. The assembly attribute turns off parallel runs, since every
 * test class rewrites the same tables and folder.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using MySqlConnector;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RelatorioDeVendas.Tests
{
    /// <summary>
    /// Rows the tests insert into the test database, and the reading of the PDFs the reports
    /// write into the report folder prepared in the working directory.
    /// </summary>
    static class BancoDeTeste
    {
        /// <summary>
        /// On a Unix system this path has no drive, so it resolves under the current directory as a
        /// folder named C:; the test that moves to /tmp depends on that.
        /// </summary>
        public const string strPastaRelatorios = "C:/Torvelia/Relatorios/";

        /// <summary>
        /// Opens a new connection for each statement, using the same Conexao connection string that
        /// the program's environment reads.
        /// </summary>
        public static void Executar(string pQuery, params object[] pValores)
        {
            using (MySqlConnection objConexao = new MySqlConnection(ConfigurationManager.ConnectionStrings["Conexao"].ConnectionString))
            using (MySqlCommand objComando = new MySqlCommand(pQuery, objConexao))
            {
                // Value i is bound as @p plus i, so values follow the numbering in the SQL; a name
                // used twice, like @p0 in the permission insert, is passed once.
                for (int i = 0; i < pValores.Length; i++)
                    objComando.Parameters.AddWithValue("@p" + i, pValores[i]);
                objConexao.Open();
                objComando.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Empties the tables and inserts company 1 (abbreviation TST), clients 1 and 2, sellers 1
        /// and 2, and the sales: PED 101 (day 1), ECO 102 (company 2, operation 2, day 2), PDV 201
        /// and 205 (day 2), and the ones every report leaves out.
        /// </summary>
        public static void Preparar()
        {
            // Every test class constructor calls this, so each test starts from the same rows;
            // permissions are emptied too, so only the permission test adds any.
            foreach (string strTabela in new[] { "pedido", "vendabalcao", "cliente", "vendedor", "empresa", "uf", "cidade", "permissao", "permissaosusuario" })
                Executar("DELETE FROM " + strTabela);
            Executar("INSERT INTO uf (uf_codigo_IN, uf_abreviatura_CH) VALUES (1, @p0)", "PR");
            Executar("INSERT INTO cidade (cid_codigo_IN, cid_nome_VC) VALUES (1, @p0)", "Curitiba");
            // Company 1 carries the header data the header test looks for, and city 1 and state 1
            // give its address ending in Curitiba, PR.
            Executar("INSERT INTO empresa (emp_codigo_IN, emp_abreviatura_VC, emp_nomefantasia_VC, emp_cnpj_VC, emp_IE_VC, emp_logradouro_VC, emp_numero_VC, emp_bairro_VC, " +
                     "emp_nomemunicipio_VC, emp_uf_IN, emp_cidade_IN, emp_telefone_VC, emp_email_VC, emp_site_VC) VALUES (1, @p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, 1, 1, @p8, @p9, NULL)",
                     "TST", "LOJA TESTE", "12.345.678/0001-90", "9876", "Rua A", "10", "Centro", "Curitiba", "4133334444", "loja@teste");
            Executar("INSERT INTO cliente (cli_codigo_IN, cli_nome_VC) VALUES (1, @p0), (2, @p1)", "CLIENTE UM", "CLIENTE DOIS");
            // Seller 1 is type 1 with only a CPF, and seller 2 is type 2 with only a CNPJ.
            Executar("INSERT INTO vendedor (ven_codigo_IN, ven_nome_VC, ven_tipopessoa_IN, ven_cpf_VC, ven_cnpj_VC) VALUES (1, @p0, 1, @p1, NULL), (2, @p2, 2, NULL, @p3)",
                     "VENDEDOR UM", "11122233344", "VENDEDOR DOIS", "55666777000188");
            // PED 101: value 100 on day 1 at 10:00 with NF-e 5001; company, operation, client and
            // seller 1 and status 3 come from the defaults.
            InserirPedido(101, "", new DateTime(2026, 12, 1, 10, 0, 0), 100, 5001);
            // With a VTEX number, 102 is listed as ECO by the data tests, while 101 with an empty
            // one is listed as PED.
            InserirPedido(102, "V-1", new DateTime(2026, 12, 2, 11, 0, 0), 200, 0, pEmpresa: 2, pOperacao: 2, pCliente: 2, pVendedor: 2);
            // Excluded from the reports: 103 is inactive, 104 deleted and 105 in status 2; 106 in
            // November is left out only by the December date filter, as the form test without
            // dates still lists PED106.
            InserirPedido(103, "", new DateTime(2026, 12, 1, 9, 0, 0), 1000, 0, pAtivo: 0);
            InserirPedido(104, "", new DateTime(2026, 12, 1, 9, 0, 0), 1000, 0, pExcluido: 1);
            InserirPedido(105, "V-2", new DateTime(2026, 12, 1, 9, 0, 0), 1000, 0, pStatus: 2);
            InserirPedido(106, "", new DateTime(2026, 11, 1, 9, 0, 0), 1000, 0);
            // PDV 201 has NFC-e 7001 and 205 has none, so with NF-e only checked the form test
            // keeps PDV201 and PED101.
            InserirVendaBalcao(201, new DateTime(2026, 12, 2, 15, 0, 0), 50, 7001);
            InserirVendaBalcao(205, new DateTime(2026, 12, 2, 16, 0, 0), 20, null);
            // Excluded counter sales: 202 is not finalised, 203 is a quote and 204 is deleted.
            InserirVendaBalcao(202, new DateTime(2026, 12, 2, 9, 0, 0), 1000, null, pFinalizada: 0);
            InserirVendaBalcao(203, new DateTime(2026, 12, 2, 9, 0, 0), 1000, null, pOrcamento: 1);
            InserirVendaBalcao(204, new DateTime(2026, 12, 2, 9, 0, 0), 1000, null, pExcluido: 1);
        }

        /// <summary>Products = value + 10, freight 1, other expenses 2, ST 3, discount 4, returned 5, credit 6, cost 7.</summary>
        public static void InserirPedido(int pCodigo, string pVTEX, DateTime pData, double pValor, int pNFe, int pEmpresa = 1, int pOperacao = 1, int pCliente = 1,
                                         int pVendedor = 1, int pStatus = 3, int pAtivo = 1, int pExcluido = 0)
        {
            // Freight to cost are the fixed literals 1 to 7; for PED 101 products are 110, and the
            // data test expects a sale value of 95, which is 100 less the 5 returned.
            Executar("INSERT INTO pedido (ped_codigo_IN, ped_empresa_IN, ped_operacao_IN, ped_cliente_IN, ped_vendedor_IN, ped_status_IN, ped_ativo_BT, ped_excluido_BT, " +
                     "ped_VTEX_NumeroPedido_VC, ped_datafinalizacao_DT, ped_numeronotafiscal_IN, ped_valor_DB, ped_valortotalprodutos_DB, ped_valorfrete_DB, " +
                     "ped_valoroutrasdespesas_DB, ped_valorst_DB, ped_totaldescontopedido_DB, ped_totaldevolvido_DB, ped_creditousado_DB, ped_custo_DB) " +
                     "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, 1, 2, 3, 4, 5, 6, 7)",
                     pCodigo, pEmpresa, pOperacao, pCliente, pVendedor, pStatus, pAtivo, pExcluido, pVTEX, pData, pNFe, pValor, pValor + 10);
        }

        /// <summary>Client 1, seller 1, company 1; products = net + 5, discount 5, nothing returned, no credit.</summary>
        public static void InserirVendaBalcao(int pCodigo, DateTime pData, double pValorLiquido, int? pNFCe, int pFinalizada = 1, int pOrcamento = 0, int pExcluido = 0)
        {
            // For PDV 201 a net value of 50 gives products 55 and discount 5.
            Executar("INSERT INTO vendabalcao (ved_codigo_IN, ved_empresa_IN, ved_cliente_IN, ved_vendedor_IN, ved_finalizada_BT, ved_orcamento_BT, ved_excluido_BT, " +
                     "ved_datainclusao_DT, ved_numeronfce_IN, ved_valorliquido_DB, ved_valorprodutos_DB, ved_valordesconto_DB, ved_totaldevolvido_DB, ved_valorcredito_DB) " +
                     "VALUES (@p0, 1, 1, 1, @p1, @p2, @p3, @p4, @p5, @p6, @p7, 5, 0, 0)",
                     pCodigo, pFinalizada, pOrcamento, pExcluido, pData, pNFCe, pValorLiquido, pValorLiquido + 5);
        }

        /// <summary>
        /// Runs a report and returns the text of each page of the PDF it wrote. Under Mono the
        /// report's last line, Process.Start, throws Win32Exception once the file is complete.
        /// </summary>
        public static string[] GerarELerPdf(Action pGerar, string pPrefixo)
        {
            // One second before now, so a file written in the same second still passes the
            // freshness check against a coarse write time.
            DateTime dtmInicio = DateTime.UtcNow.AddSeconds(-1);
            try
            {
                // Only Win32Exception is swallowed; any other error from the report fails the
                // test.
                pGerar();
            }
            catch (Win32Exception)
            {
            }
            // RV_* does not match RVD_ files, so the two reports are told apart; Last throws when
            // no file matches, which also fails the test.
            FileInfo objArquivo = new DirectoryInfo(strPastaRelatorios).GetFiles(pPrefixo + "*.PDF").OrderBy(f => f.LastWriteTimeUtc).Last();
            // Makes sure the newest file was written by this run and not left over from an earlier
            // test.
            Assert.True(objArquivo.LastWriteTimeUtc >= dtmInicio, "no new " + pPrefixo + "*.PDF");
            // Layout mode keeps the columns on one line, and - sends the text to standard output;
            // redirection needs UseShellExecute off.
            using (Process objProcesso = Process.Start(new ProcessStartInfo("pdftotext", "-layout \"" + objArquivo.FullName + "\" -") { UseShellExecute = false, RedirectStandardOutput = true, StandardOutputEncoding = Encoding.UTF8 }))
            {
                // The output is read to the end before waiting, so a full pipe cannot hold up the
                // process.
                string strTexto = objProcesso.StandardOutput.ReadToEnd();
                objProcesso.WaitForExit();
                // Pages end in form feeds, so trailing ones are trimmed first; "p1\fp2\f" gives
                // two entries, not three, and the length equals the page count.
                return strTexto.TrimEnd('\f').Split('\f');
            }
        }
    }
}
