/*
 * Builds SQL text for a sales report, a daily sales summary, lookups of client, seller and company
 * rows, and a user-permission check, and sends each query through CN, which fills the caller's ref
 * DataTable or DataRow. Both report methods join three sources with UNION ALL: orders with an
 * empty external order number tagged PED, orders with a non-empty one tagged ECO, and vendabalcao
 * rows tagged PDV. Each wraps that union in a derived table T, then filters by the chosen origins
 * and sorts. Code lists pass through ListaDeCodigos and text values through EscaparTexto before
 * they are concatenated into the SQL. The logo lookup turns the current company's abbreviation or
 * code into an image path, with a fixed placeholder as the fallback.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;

namespace RelatorioDeVendas
{
    public class RelatorioDeVendas_DB
    {
        #region declaração variaveis globais da classe

        /// <summary>
        /// Taken from the instance returned by ObterInstancia when the object is built; every query
        /// method in the class runs its SQL through this field.
        /// </summary>
        private dllConexao.Conexao CN = dllConexao.Ambiente.ObterInstancia().Con;

        #endregion
        #region Metodos

        /// <summary>
        /// Returns one row per sale. Each filter has an "off" value: pFiltroData false ignores the
        /// dates, pVendedor 0 accepts any seller, pCliente 0 or less accepts any client, and an
        /// empty pEmpresas accepts any company. An empty pOperacoes accepts any operation and is
        /// also what brings in the PDV branch.
        /// </summary>
        public void RetornaRelatorioDeVendas(ref DataTable pDT, bool pFiltroData, DateTime pDaData, DateTime pAteData, string pOperacoes, string pEmpresas, int pVendedor,
                                                int pCliente, bool blnLojaFisica, bool blnTelevendas, bool blnEcommerce, bool blnSomenteNFE)
        {
            // PED branch: orders with status 3, active, not deleted, and with a null or empty
            // external order number. ValorVenda is the order value minus the returned total, with
            // nulls read as 0. pFiltroData.ToString().ToUpper() becomes TRUE or FALSE inside the
            // SQL IF, which picks between the date BETWEEN and 1 = 1. The date test compares the
            // first 10 characters of the finalization date as yyyy-MM-dd text, so every moment of
            // pAteData's day is included.
            string Query = "  " +
                            " SELECT * FROM ( " +
                            "  SELECT " +
                            "  ped_empresa_IN AS Emp, " +
                            "  'PED' AS Origem, " +
                            "  ped_codigo_IN AS Venda, " +
                            "  (IF(ISNULL(ped_valor_DB),0,ped_valor_DB) - IF(ISNULL(ped_totaldevolvido_DB), 0, ped_totaldevolvido_DB)) AS ValorVenda, " +
                            "  if(isnull(ped_valorst_DB),0,ped_valorst_DB) AS ST, " +
                            "  if(isnull(ped_valoroutrasdespesas_DB),0,ped_valoroutrasdespesas_DB) AS OutrasDespesas, " +
                            "  IF(ISNULL(ped_valorfrete_DB),0,ped_valorfrete_DB) AS ValorFrete, " +
                            "  IF(ISNULL(ped_totaldescontopedido_DB),0,ped_totaldescontopedido_DB) AS ValorDesconto, " +
                            "  ped_valortotalprodutos_DB AS ValorProduto, " +
                            "  if(isnull(ped_datafinalizacao_DT),0,ped_datafinalizacao_DT) AS DataFinalizacao, " +
                            "  IF(ISNULL(ped_numeronotafiscal_IN), 0, ped_numeronotafiscal_IN) AS NFe, " +
                            "  if(isnull(cli_codigo_IN),'',cli_codigo_IN) AS CodCliente, " +
                            "  if(isnull(cli_nome_VC),'',cli_nome_VC) AS Cliente, " +
                            "  if(isnull(ven_nome_VC),'',ven_nome_VC) AS Vendedor, " +
                            "  if(isnull(ped_custo_DB),0,ped_custo_DB) AS Custo, " +
                            "  if(isnull(ped_creditousado_DB),0,ped_creditousado_DB) AS Credito, " +
                            "  IF(ISNULL(ped_totaldevolvido_DB), 0, ped_totaldevolvido_DB) AS Devolucao " +
                            " FROM pedido AS P " +
                            " INNER JOIN cliente ON cli_codigo_IN = ped_cliente_IN " +
                            " LEFT JOIN vendedor ON ven_codigo_IN = ped_vendedor_IN " +
                            " WHERE IF(ISNULL(ped_VTEX_NumeroPedido_VC),'',ped_VTEX_NumeroPedido_VC) = '' " +
                            "AND IF(" + pFiltroData.ToString().ToUpper() + " = TRUE, MID(ped_datafinalizacao_DT,1,10) BETWEEN '" + pDaData.ToString("yyyy-MM-dd") + "' AND '" + pAteData.ToString("yyyy-MM-dd") + "',1 = 1 ) " +
                            "AND ped_status_IN = 3 " +
                            "AND cli_codigo_IN =  IF(" + pCliente + " > 0, " + pCliente + ",cli_codigo_IN) " +
                            "AND if(isnull(ped_vendedor_IN),0,ped_vendedor_IN) = if(" + pVendedor + "=0,if(isnull(ped_vendedor_IN),0,ped_vendedor_IN)," + pVendedor + ") " +
                            "  AND IF(ISNULL(ped_ativo_BT),0,ped_ativo_BT) = 1 " +
                            " AND IF(ISNULL(ped_excluido_BT),0,ped_excluido_BT) = 0 ";

            // These filters are appended before the next UNION ALL, so they bind only to the PED
            // branch's WHERE. ListaDeCodigos throws ArgumentException on a non-numeric item, so a
            // bad list fails before any query runs.
            if (pOperacoes != "")
                Query += " AND ped_operacao_IN IN (" + ListaDeCodigos(pOperacoes) + ")";
            if (pEmpresas != "")
                Query += " AND ped_empresa_IN IN (" + ListaDeCodigos(pEmpresas) + ")";
            // ECO branch: it has the same column list in the same order because UNION ALL pairs
            // columns by position. It differs from PED only in requiring a non-empty external
            // order number.
            Query += " UNION ALL " +
                            " SELECT " +
                            "  ped_empresa_IN AS Emp, " +
                            "  'ECO' AS Origem, " +
                            "  ped_codigo_IN AS Venda, " +
                            "  (IF(ISNULL(ped_valor_DB),0,ped_valor_DB) - IF(ISNULL(ped_totaldevolvido_DB), 0, ped_totaldevolvido_DB)) AS ValorVenda, " +
                            "  if(isnull(ped_valorst_DB),0,ped_valorst_DB) AS ST, " +
                            "  if(isnull(ped_valoroutrasdespesas_DB),0,ped_valoroutrasdespesas_DB) AS OutrasDespesas, " +
                            "  IF(ISNULL(ped_valorfrete_DB),0,ped_valorfrete_DB) AS ValorFrete, " +
                            "  IF(ISNULL(ped_totaldescontopedido_DB),0,ped_totaldescontopedido_DB) AS ValorDesconto, " +
                            "  ped_valortotalprodutos_DB AS ValorProduto, " +
                            "  if(isnull(ped_datafinalizacao_DT),0,ped_datafinalizacao_DT) AS DataFinalizacao, " +
                            "  IF(ISNULL(ped_numeronotafiscal_IN), 0, ped_numeronotafiscal_IN) AS NFe, " +
                            "  if(isnull(cli_codigo_IN),'',cli_codigo_IN) AS CodCliente, " +
                            "  if(isnull(cli_nome_VC),'',cli_nome_VC) AS Cliente, " +
                            "  if(isnull(ven_nome_VC),'',ven_nome_VC) AS Vendedor, " +
                            "  if(isnull(ped_custo_DB),0,ped_custo_DB) AS Custo, " +
                            "  if(isnull(ped_creditousado_DB),0,ped_creditousado_DB) AS Credito, " +
                            "  IF(ISNULL(ped_totaldevolvido_DB), 0, ped_totaldevolvido_DB) AS Devolucao " +
                            " FROM pedido AS P" +
                            " INNER JOIN cliente ON cli_codigo_IN = ped_cliente_IN " +
                            " LEFT JOIN vendedor ON ven_codigo_IN = ped_vendedor_IN " +
                            " WHERE IF(ISNULL(ped_VTEX_NumeroPedido_VC),'',ped_VTEX_NumeroPedido_VC) <> '' " +
                            " AND ped_status_IN = 3 " +
                            "AND IF(" + pFiltroData.ToString().ToUpper() + " = TRUE, MID(ped_datafinalizacao_DT,1,10) BETWEEN '" + pDaData.ToString("yyyy-MM-dd") + "' AND '" + pAteData.ToString("yyyy-MM-dd") + "',1 = 1 ) " +
                            "AND cli_codigo_IN =  IF(" + pCliente + " > 0, " + pCliente + ",cli_codigo_IN) " +
                            "AND if(isnull(ped_vendedor_IN),0,ped_vendedor_IN) = if(" + pVendedor + "=0,if(isnull(ped_vendedor_IN),0,ped_vendedor_IN)," + pVendedor + ") " +
                            "  AND IF(ISNULL(ped_ativo_BT),0,ped_ativo_BT) = 1 " +
                            " AND IF(ISNULL(ped_excluido_BT),0,ped_excluido_BT) = 0 ";
            // The operation and company filters are repeated because each branch of the union has
            // its own WHERE.
            if (pOperacoes != "")
                Query += " AND ped_operacao_IN IN (" + ListaDeCodigos(pOperacoes) + ")";
            if (pEmpresas != "")
                Query += " AND ped_empresa_IN IN (" + ListaDeCodigos(pEmpresas) + ")";

            // The PDV branch carries no operation filter, so it is added only when pOperacoes is
            // empty; any operation list leaves counter sales out of the report.
            if (pOperacoes == "")
            {
                // PDV rows fill ST, OutrasDespesas, ValorFrete and Custo with 0 to keep the
                // union's column count. They use ved_datainclusao_DT as the date and require
                // finalized = 1, excluido = 0 and ved_orcamento_BT = 0. The seller test uses the
                // same null-as-0 IF as the order branches.
                Query += " UNION ALL " +
                        " SELECT " +
                        "  ved_empresa_IN AS Emp, " +
                        "  'PDV' AS Origem, " +
                        "  ved_codigo_IN AS Venda, " +
                        "  (if(isnull(ved_valorliquido_DB),0,ved_valorliquido_DB) - IF(ISNULL(ved_totaldevolvido_DB), 0, ved_totaldevolvido_DB)) AS ValorVenda, " +
                        "  0 AS ST, " +
                        "  0 AS OutrasDespesas, " +
                        "  0 AS ValorFrete, " +
                        "  ved_valordesconto_DB AS ValorDesconto, " +
                        "  ved_valorprodutos_DB AS ValorProduto, " +
                        "  if(isnull(ved_datainclusao_DT),0,ved_datainclusao_DT) AS DataFinalizacao, " +
                        "  ved_numeronfce_IN AS NFe, " +
                        "  if(isnull(cli_codigo_IN),'',cli_codigo_IN) AS CodCliente, " +
                        "  if(isnull(cli_nome_VC),'',cli_nome_VC) AS Cliente, " +
                        "  if(isnull(ven_nome_VC),'',ven_nome_VC) AS Vendedor, " +
                        "  0 AS Custo, " +
                        "  ved_valorcredito_DB AS Credito, " +
                        "  IF(ISNULL(ved_totaldevolvido_DB), 0, ved_totaldevolvido_DB) AS Devolucao " +
                        " FROM vendabalcao " +
                        " INNER JOIN cliente ON cli_codigo_IN = ved_cliente_IN " +
                        " LEFT JOIN vendedor ON ven_codigo_IN = ved_vendedor_IN " +
                        " WHERE IF(" + pFiltroData.ToString().ToUpper() + " = TRUE, MID(ved_datainclusao_DT,1,10) BETWEEN '" + pDaData.ToString("yyyy-MM-dd") + "' AND '" + pAteData.ToString("yyyy-MM-dd") + "',1 = 1 ) AND IF(ISNULL(ved_finalizada_BT), 0, ved_finalizada_BT) = 1 " +
                        " AND if(isnull(ved_vendedor_IN),0,ved_vendedor_IN) = if(" + pVendedor + "=0,if(isnull(ved_vendedor_IN),0,ved_vendedor_IN)," + pVendedor + ") AND IF(ISNULL(ved_excluido_BT), 0, ved_excluido_BT) = 0 " +
                        " AND IF(ISNULL(ved_orcamento_BT),0,ved_orcamento_BT) = 0 ";
                // The PDV branch filters the client with a plain equality only when pCliente is
                // positive, instead of the IF self-comparison the order branches use.
                if(pCliente > 0)
                    Query += " AND ved_cliente_IN = " + pCliente;
                if (pEmpresas != "")
                    Query += " AND ved_empresa_IN IN (" + ListaDeCodigos(pEmpresas) + ")";
            }

            // Closing the union as derived table T lets the outer WHERE below filter on the Origem
            // alias.
            Query += " ) AS T  ";

            // When all three origins are wanted, " where 1 = 1 " still opens a WHERE, so the " AND
            // NFe" clause that may follow has something to join.
            if (blnLojaFisica & blnEcommerce & blnTelevendas)
                Query += " where 1 = 1 ";
            else
            {
                // Builds a quoted list of origins. For example, blnLojaFisica and blnTelevendas
                // true with blnEcommerce false gives "'PDV','PED',", and the trailing comma is cut
                // to "'PDV','PED'".
                string OrigensSelecionadas = "";
                if (blnLojaFisica)
                    OrigensSelecionadas = "'PDV',";

                if (blnEcommerce)
                    OrigensSelecionadas += "'ECO',";

                if (blnTelevendas)
                    OrigensSelecionadas += "'PED',";

                // With no origin selected the list becomes "''". No branch emits an empty Origem,
                // so the result is empty.
                if (OrigensSelecionadas != "")
                    OrigensSelecionadas = OrigensSelecionadas.Substring(0, OrigensSelecionadas.Length - 1);
                else
                    OrigensSelecionadas = "''";

                Query += " WHERE Origem IN ( " + OrigensSelecionadas + " )";
            }

            // Applied to T's NFe column, in which the order branches have already turned a null
            // invoice number into 0.
            if (blnSomenteNFE)
            {
                Query += " AND NFe <> ''";
            }
            // Sorts by company, then by the newest finalization date first.
            Query += " order by Emp, DataFinalizacao desc ";
            CN.ExecutarQuery(Query, ref pDT);
        }

        /// <summary>
        /// Reads only the client code and name. pDR receives whatever CN.ExecutarQuery sets for the
        /// query.
        /// </summary>
        public void RetornarClientePorCodigo(int pcliente, ref DataRow pDR)
        {
            string Query = "SELECT cli_codigo_IN, cli_nome_VC " +
                            " FROM cliente WHERE cli_codigo_IN = " + pcliente;
            CN.ExecutarQuery(Query, ref pDR);
        }
        /// <summary>
        /// Adds the computed column ven_cnpj_cpf_VC: ven_cpf_VC when ven_tipopessoa_IN is 1,
        /// otherwise ven_cnpj_VC.
        /// </summary>
        public void RetornaroVendedorPorCodigo(int pVendedor, ref DataRow pDR)
        {
            string Query = "SELECT *, IF(ven_tipopessoa_IN = 1,ven_cpf_VC,ven_cnpj_VC) AS ven_cnpj_cpf_VC FROM vendedor WHERE ven_codigo_IN = " + pVendedor;
            
            CN.ExecutarQuery(Query, ref pDR);
        }

        /// <summary>
        /// uf and cidade are joined with INNER JOIN, so a company whose state or city code has no
        /// matching row yields no row. A null emp_site_VC comes back as an empty site_VC.
        /// </summary>
        public void RetornaEmpresaPorCodigo(int pEmpresa, ref DataRow DR)
        {
            string Query = " SELECT *, if(isnull(emp_site_VC),'',emp_site_VC) as site_VC, " +
                            " cid_nome_VC AS Cidade_VC , " +
                            " uf_abreviatura_CH AS UF_VC " +

                            " FROM empresa " +
                            " INNER JOIN uf on uf_codigo_IN  = emp_uf_IN " +
                            " INNER JOIN cidade on cid_codigo_IN  = emp_cidade_IN " +
                            " WHERE emp_codigo_IN = " + pEmpresa;
            CN.ExecutarQuery(Query, ref DR);
        }

        /// <summary>
        /// Lookup order: Logo_&lt;abbreviation&gt;.png. For company 1, next Logo.png. For any other
        /// company, next Logo_&lt;code&gt;.png, then Logo.png. If all are missing, or anything
        /// throws (including the abbreviation query), the placeholder path is returned.
        /// </summary>
        public string RetornaDiretorioLogoEmpresa()
        {
            // Placeholder image path, returned whenever no logo is found.
            string Retorno = @"C:\Torvelia\Relatorios\semimagem.png";
            // Stays empty until a logo file is found; the empty value is what selects the
            // placeholder below.
            string LogoDaEmpresa = "";
            try
            {
                // An empty abbreviation makes the first check look for "Logo_.png".
                string AbreviaturaDaEmpresa = RetornaAbreviaturaDaEmpresa(dllConexao.Ambiente.ObterInstancia().Empresa);

                // File.Exists gets '/' (Windows takes it too): under Mono it ignores MONO_IOMAP.
                if (File.Exists(@"C:/Torvelia/Relatorios/Logo" + "_" + AbreviaturaDaEmpresa + ".png"))
                    LogoDaEmpresa = @"C:\Torvelia\Relatorios\Logo" + "_" + AbreviaturaDaEmpresa + ".png";
                else
                {                    
                    // Company 1 falls back directly to the unsuffixed Logo.png, without a
                    // numeric-suffix check.
                    if (dllConexao.Ambiente.ObterInstancia().Empresa == 1)
                    {
                        LogoDaEmpresa = @"C:\Torvelia\Relatorios\Logo.png";
                        if (!File.Exists(@"C:/Torvelia/Relatorios/Logo.png"))
                            LogoDaEmpresa = "";
                    }
                    else
                    {
                        // For other companies, a code such as 4 first tries Logo_4.png, then the
                        // shared Logo.png.
                        if (!File.Exists(@"C:/Torvelia/Relatorios/Logo_" + dllConexao.Ambiente.ObterInstancia().Empresa + ".png"))
                            LogoDaEmpresa = File.Exists(@"C:/Torvelia/Relatorios/Logo.png") ? @"C:\Torvelia\Relatorios\Logo.png" : "";
                        else
                            LogoDaEmpresa = @"C:\Torvelia\Relatorios\Logo_" + dllConexao.Ambiente.ObterInstancia().Empresa + ".png";
                    }
                }
                if (LogoDaEmpresa == "")
                    return Retorno;
                else
                    return LogoDaEmpresa;
            }
            catch
            {
                // Any exception, such as a failed query or file check, yields the placeholder
                // instead of propagating.
                return Retorno;
            }
        }
        /// <summary>
        /// Defaults to company 1. Returns "" when DR is still null after the query; otherwise
        /// returns the column's text, and a DBNull value also converts to "".
        /// </summary>
        public string RetornaAbreviaturaDaEmpresa(int pEmpresa = 1)
        {
            string Query = "SELECT emp_abreviatura_VC FROM empresa WHERE emp_codigo_IN  = " + pEmpresa;
            DataRow DR = null;
            CN.ExecutarQuery(Query, ref DR);
            if (DR == null)
                return "";
            else
                return DR["emp_abreviatura_VC"].ToString();
        }

        /// <summary>
        /// Daily version of the sales report. It takes the same parameters and "off" values, but
        /// returns one row per day rather than per sale.
        /// </summary>
        public void RetornaRelatorioDeVendasDiarias(ref DataTable pDT, bool pFiltroData, DateTime pDaData, DateTime pAteData, string pOperacoes, string pEmpresas, int pVendedor,
                                                int pCliente, bool blnLojaFisica, bool blnTelevendas, bool blnEcommerce, bool blnSomenteNFE)
        {
            // The outer select sums every branch's per-day row. Its ValorVenda is SUM(ValorVenda -
            // Devolucao), so returns are subtracted here rather than inside the PED and ECO
            // branches.
            string Query = "  " +
                            " SELECT Emp,Origem,Venda,SUM(ValorVenda - Devolucao) AS ValorVenda, " +
                            "  SUM(ST) AS ST, SUM(OutrasDespesas) AS OutrasDespesas,SUM(valorFrete) AS ValorFrete, SUM(ValorDesconto) AS ValorDesconto, SUM(ValorProduto) AS ValorProduto, DataFinalizacao,NFe,SUM(Custo) AS Custo, SUM(Credito) AS Credito,  SUM(Devolucao) As Devolucao " +
                            " FROM ( " +
                            "  SELECT " +
                            "  ped_empresa_IN AS Emp, " +
                            "  'PED' AS Origem, " +
                            "  ped_codigo_IN AS Venda, " +
                            "  SUM(ped_valor_DB) AS ValorVenda, " +
                            "  SUM(if(isnull(ped_valorst_DB),0,ped_valorst_DB)) AS ST, " +
                            "  SUM(if(isnull(ped_valoroutrasdespesas_DB),0,ped_valoroutrasdespesas_DB)) AS OutrasDespesas, " +
                            "  SUM(IF(ISNULL(ped_valorfrete_DB),0,ped_valorfrete_DB)) AS ValorFrete, " +
                            "  SUM(IF(ISNULL(ped_totaldescontopedido_DB),0,ped_totaldescontopedido_DB)) AS ValorDesconto, " +
                            "  SUM(ped_valortotalprodutos_DB) AS ValorProduto, " +
                            "  MID(ped_datafinalizacao_DT,1,10) AS DataFinalizacao, " +
                            "  IF(ISNULL(ped_numeronotafiscal_IN), 0, ped_numeronotafiscal_IN) AS NFe, "  +
                            "  SUM(if(isnull(ped_custo_DB),0,ped_custo_DB)) AS Custo, " +
                            "  SUM(if(isnull(ped_creditousado_DB),0,ped_creditousado_DB)) AS Credito, " +
                            "  SUM(IF(ISNULL(ped_totaldevolvido_DB), 0, ped_totaldevolvido_DB)) AS Devolucao " +
                            " FROM pedido AS P " +
                            " INNER JOIN cliente ON cli_codigo_IN = ped_cliente_IN " +
                            " LEFT JOIN vendedor ON ven_codigo_IN = ped_vendedor_IN " +
                            " WHERE IF(ISNULL(ped_VTEX_NumeroPedido_VC),'',ped_VTEX_NumeroPedido_VC) = '' " +
                            " AND IF(" + pFiltroData.ToString().ToUpper() + " = TRUE, MID(ped_datafinalizacao_DT,1,10) BETWEEN '" + pDaData.ToString("yyyy-MM-dd") + "' AND '" + pAteData.ToString("yyyy-MM-dd") + "',1 = 1 ) " +
                            "AND cli_codigo_IN =  IF(" + pCliente + " > 0, " + pCliente + ",cli_codigo_IN) " +
                            "AND if(isnull(ped_vendedor_IN),0,ped_vendedor_IN) = if(" + pVendedor + "=0,if(isnull(ped_vendedor_IN),0,ped_vendedor_IN)," + pVendedor + ") " +
                            "  AND ped_status_IN = 3 AND IF(ISNULL(ped_ativo_BT),0,ped_ativo_BT) = 1 " +
                            " AND IF(ISNULL(ped_excluido_BT),0,ped_excluido_BT) = 0 ";

            // Filters are appended per branch, before that branch's GROUP BY, so each one narrows
            // only the rows summed for its branch.
            if (pOperacoes != "")
                Query += " AND ped_operacao_IN IN (" + ListaDeCodigos(pOperacoes) + ") ";
            if (pEmpresas != "")
                Query += " AND ped_empresa_IN IN (" + ListaDeCodigos(pEmpresas) + ") ";
            // Here the invoice filter acts before grouping, so rows without an invoice are left
            // out of the day's sums, not just the finished day rows.
            if (blnSomenteNFE)
            {
                Query += " AND  ped_numeronotafiscal_IN  <> '' ";
            }
            // Groups PED rows by the yyyy-MM-dd prefix of the finalization date, giving one summed
            // row per day.
            Query += " GROUP BY MID(ped_datafinalizacao_DT,1,10)";
            // ECO branch: per-day sums with the same column order as PED, for orders with a
            // non-empty external order number.
            Query += " UNION ALL " +
                            " SELECT " +
                            "  ped_empresa_IN AS Emp, " +
                            "  'ECO' AS Origem, " +
                            "  ped_codigo_IN AS Venda, " +
                            "  SUM(ped_valor_DB) AS ValorVenda, " +
                            "  SUM(if(isnull(ped_valorst_DB),0,ped_valorst_DB)) AS ST, " +
                            "  SUM(if(isnull(ped_valoroutrasdespesas_DB),0,ped_valoroutrasdespesas_DB)) AS OutrasDespesas, " +
                            "  SUM(IF(ISNULL(ped_valorfrete_DB),0,ped_valorfrete_DB)) AS ValorFrete, " +
                            "  SUM(IF(ISNULL(ped_totaldescontopedido_DB),0,ped_totaldescontopedido_DB)) AS ValorDesconto, " +
                            "  SUM(ped_valortotalprodutos_DB) AS ValorProduto, " +
                            "  MID(ped_datafinalizacao_DT,1,10) AS DataFinalizacao, " +
                            "  IF(ISNULL(ped_numeronotafiscal_IN), 0, ped_numeronotafiscal_IN) AS NFe, " +
                            "  SUM(if(isnull(ped_custo_DB),0,ped_custo_DB)) AS Custo, " +
                            "  SUM(if(isnull(ped_creditousado_DB),0,ped_creditousado_DB)) AS Credito, " +
                            "  SUM(IF(ISNULL(ped_totaldevolvido_DB), 0, ped_totaldevolvido_DB)) AS Devolucao " +
                            " FROM pedido AS P" +
                            " INNER JOIN cliente ON cli_codigo_IN = ped_cliente_IN " +
                            " LEFT JOIN vendedor ON ven_codigo_IN = ped_vendedor_IN " +
                            " WHERE IF(ISNULL(ped_VTEX_NumeroPedido_VC),'',ped_VTEX_NumeroPedido_VC) <> '' " +
                            " AND ped_status_IN = 3 AND IF(" + pFiltroData.ToString().ToUpper() + " = TRUE, MID(ped_datafinalizacao_DT,1,10) BETWEEN '" + pDaData.ToString("yyyy-MM-dd") + "' AND '" + pAteData.ToString("yyyy-MM-dd") + "',1 = 1 ) " +
                            "AND cli_codigo_IN =  IF(" + pCliente + " > 0, " + pCliente + ",cli_codigo_IN) " +
                            "AND if(isnull(ped_vendedor_IN),0,ped_vendedor_IN) = if(" + pVendedor + "=0,if(isnull(ped_vendedor_IN),0,ped_vendedor_IN)," + pVendedor + ") " +
                            "  AND IF(ISNULL(ped_ativo_BT),0,ped_ativo_BT) = 1 " +
                            " AND IF(ISNULL(ped_excluido_BT),0,ped_excluido_BT) = 0 ";
            if (pOperacoes != "")
                Query += " AND ped_operacao_IN IN (" + ListaDeCodigos(pOperacoes) + ") ";
            if (pEmpresas != "")
                Query += " AND ped_empresa_IN IN (" + ListaDeCodigos(pEmpresas) + ") ";
            if (blnSomenteNFE)
            {
                Query += " AND  ped_numeronotafiscal_IN  <> '' ";
            }
            Query += " GROUP BY MID(ped_datafinalizacao_DT,1,10)";

            // As in the detailed report, counter sales are included only when no operation list is
            // given.
            if (pOperacoes == "")
            {
                // PDV ValorVenda is the net value minus the credit value, with nulls read as 0;
                // the outer select then subtracts Devolucao as well. This branch reads vendabalcao
                // alone, without the cliente or vendedor joins.
                Query += " UNION ALL " +
                        " SELECT " +
                        "  ved_empresa_IN AS Emp, " +
                        "  'PDV' AS Origem, " +
                        "  ved_codigo_IN AS Venda, " +
                        "  SUM((if(isnull(ved_valorliquido_DB),0,ved_valorliquido_DB) - if(isnull(ved_valorcredito_DB),0,ved_valorcredito_DB))) AS ValorVenda, " +
                        "  0 AS ST, " +
                        "  0 AS OutrasDespesas, " +
                        "  0 AS ValorFrete, " +
                        "  SUM(ved_valordesconto_DB) AS ValorDesconto, " +
                        "  SUM(ved_valorprodutos_DB) AS ValorProduto, " +
                        "  MID(ved_datainclusao_DT,1,10) AS DataFinalizacao, " +
                        "  ved_numeronfce_IN AS NFe, " +
                        "  0 AS Custo, " +
                        "  SUM(ved_valorcredito_DB) AS Credito, " +
                        "  SUM(IF(ISNULL(ved_totaldevolvido_DB), 0, ved_totaldevolvido_DB)) AS Devolucao " +
                        " FROM vendabalcao " +
                        " WHERE IF(" + pFiltroData.ToString().ToUpper() + " = TRUE, MID(ved_datainclusao_DT,1,10) BETWEEN '" + pDaData.ToString("yyyy-MM-dd") + "' AND '" + pAteData.ToString("yyyy-MM-dd") + "',1 = 1 ) " +
                        " AND IF(ISNULL(ved_finalizada_BT), 0, ved_finalizada_BT) = 1 " +
                         " AND if(isnull(ved_vendedor_IN),0,ved_vendedor_IN) = if(" + pVendedor + "=0,if(isnull(ved_vendedor_IN),0,ved_vendedor_IN)," + pVendedor + ") " +
                        "AND IF(ISNULL(ved_excluido_BT), 0, ved_excluido_BT) = 0 " +
                        " AND IF(ISNULL(ved_orcamento_BT),0,ved_orcamento_BT) = 0 ";
                // The client filter is added only for a positive pCliente, tested against
                // ved_cliente_IN directly.
                if (pCliente > 0)
                    Query += " AND ved_cliente_IN = " + pCliente;
                if (pEmpresas != "")
                    Query += " AND ved_empresa_IN IN (" + ListaDeCodigos(pEmpresas) + ")";
                if (blnSomenteNFE)
                {
                    Query += " AND ved_numeronfce_IN <> '' ";
                }
                // Groups counter sales by the yyyy-MM-dd prefix of the inclusion date, which lines
                // up with the order branches' DataFinalizacao text.
                Query += " GROUP BY MID(ved_datainclusao_DT,1,10)";

            }

            // The derived table T holds up to three rows per day, one from each branch.
            Query += " ) AS T  ";

            // Builds the origin filter exactly as the detailed report does; no selected origin
            // gives IN ('') and an empty result.
            if (blnLojaFisica & blnEcommerce & blnTelevendas)
                Query += " where 1 = 1 ";
            else
            {
                string OrigensSelecionadas = "";
                if (blnLojaFisica)
                    OrigensSelecionadas = "'PDV',";

                if (blnEcommerce)
                    OrigensSelecionadas += "'ECO',";

                if (blnTelevendas)
                    OrigensSelecionadas += "'PED',";

                if (OrigensSelecionadas != "")
                    OrigensSelecionadas = OrigensSelecionadas.Substring(0, OrigensSelecionadas.Length - 1);
                else
                    OrigensSelecionadas = "''";

                Query += " WHERE Origem IN ( " + OrigensSelecionadas + " )";

            }

            // Repeats the invoice filter on T's NFe column, on top of the per-branch filters
            // above.
            if(blnSomenteNFE)
            {
                Query += " AND NFe <> '' ";
            }
            // The outer GROUP BY merges the PED, ECO and PDV rows of the same day into one row,
            // listed newest day first.
            Query += "  GROUP BY DataFinalizacao " +
                     " ORDER BY DataFinalizacao desc  ";
            CN.ExecutarQuery(Query, ref pDT);
        }

        /// <summary>
        /// Returns true when the joined query yields a row, that is when DR is no longer null.
        /// pPrograma and pOperacao go through EscaparTexto before being placed between quotes.
        /// </summary>
        public bool VerificaSeUsuarioTemPermissao(int pCodigo, string pPrograma, string pOperacao)
        {
            string Query = "SELECT * FROM permissaosusuario INNER JOIN permissao on per_codigo_IN  = pus_permissao_IN " +
                            "  WHERE pus_usuario_IN = " + pCodigo + " AND   per_programa_CH = '" + EscaparTexto(pPrograma) + "' AND per_referencia_CH = '" + EscaparTexto(pOperacao) + "'";

            DataRow DR = null;
            CN.ExecutarQuery(Query, ref DR);
            if (DR == null)
                return false;
            else
                return true;
        }

        /// <summary>
        /// Returns "" for null. It doubles each backslash and each single quote, so a'b\c becomes
        /// a''b\\c inside the quoted SQL literal.
        /// </summary>
        private static string EscaparTexto(string pTexto)
        {
            if (pTexto == null)
                return "";
            return pTexto.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Splits on commas, trims spaces and then single quotes from each item, and parses it as a
        /// long. For example, " 3, '12'" becomes "3,12". An empty item, as in "1,,2" or a trailing
        /// comma, or any non-integer, throws ArgumentException.
        /// </summary>
        private static string ListaDeCodigos(string pLista)
        {
            string[] Itens = pLista.Split(',');
            for (int i = 0; i < Itens.Length; i++)
            {
                long Codigo;
                if (!long.TryParse(Itens[i].Trim().Trim('\''), NumberStyles.Integer, CultureInfo.InvariantCulture, out Codigo))
                    throw new ArgumentException("Lista de códigos inválida.", "pLista");
                // Writing the parsed value back in invariant form removes quotes, spaces and
                // leading zeros; for example, "007" becomes "7".
                Itens[i] = Codigo.ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(",", Itens);
        }
        #endregion
    }
}
