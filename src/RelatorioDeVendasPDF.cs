/*
 * Builds two sales reports as PDF files from a DataTable the caller supplies, then numbers their
 * pages and opens them. Each generator reads the current company's registration data through
 * RelatorioDeVendas_DB and the user name and program version from Ambiente. It then lays out a
 * header, a title, one table row per DataRow and a totals row, and closes the document. Only after
 * the file is closed does it call the matching page-numbering method, which reads the whole file,
 * stamps "page/total" on every page and writes it back to the same path. The landscape report uses
 * PaginacaoPaisagem and the daily portrait report uses Paginacao, because the stamp's x position
 * is tied to the page width.
 */
using System;
using System.Data;
using System.IO;
using dllConexao;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace RelatorioDeVendas
{
    /// <summary>
    /// Keeps no fields, so every call builds its fonts, totals and file name from scratch and
    /// separate calls share no state.
    /// </summary>
    class RelatorioDeVendasPDF
    {
        /// <summary>
        /// Writes the landscape sales report, one row per DataRow of DT, then numbers its pages and
        /// opens it. Each row must have the columns Emp, DataFinalizacao, Venda, Origem, NFe,
        /// ValorProduto, ValorFrete, OutrasDespesas, ST, Devolucao, Credito, ValorDesconto and
        /// ValorVenda, or the indexer throws. An empty DT still gives a report with the column
        /// titles and a totals row of zeros.
        /// </summary>
        public void GerarRelatorioDeVendas(DataTable DT)
        {
            Image img;
            // The file goes in this fixed folder as "RV_" plus Random.Next(9999), a number from 0
            // to 9998, plus ".PDF". FileMode.Create below replaces any earlier file that drew the
            // same number. If the folder does not exist, the FileStream throws
            // DirectoryNotFoundException, an IOException.
            string caminho = @"C:\Torvelia\Relatorios\";
            string strDiretorioPastaBin = new DirectoryInfo(Environment.CurrentDirectory).Parent?.Parent?.FullName;
            // Cria Arquivo PDF
            string strArquivo = caminho + "RV_" + new Random().Next(9999).ToString() + ".PDF";
            // ==============================
            // Configurações do PDF
            Font fonte07Normal, fonte08Normal, fonte09Normal, fonte10Normal, fonte11Normal, fonte12Normal, fonte14Normal, FonteNegrito07, FonteNegrito09;
            // GetFont takes a family name and a size in points; only the 7, 8, 9 and 10 point
            // Arial fonts are used in the layout below.
            fonte07Normal = FontFactory.GetFont("Arial", 7);
            fonte08Normal = FontFactory.GetFont("Arial", 8);
            fonte09Normal = FontFactory.GetFont("Arial", 9);
            fonte10Normal = FontFactory.GetFont("Arial", 10);
            fonte11Normal = FontFactory.GetFont("Arial", 11);
            fonte12Normal = FontFactory.GetFont("Arial", 12);
            fonte14Normal = FontFactory.GetFont("Arial", 14);
            FonteNegrito07 = FontFactory.GetFont("Helvetica-Bold", 8);
            FonteNegrito09 = FontFactory.GetFont("Times-Bold", 9);
            //
            //declara variável de empresa
            string nomeDaEmpresa = "";
            string CNPJ = "";
            string telefones = "";
            string email = "";
            string Endereco = "";
            string site = "";
            string Insc_Estadual = "";
            // The user name and date are read once here, before the report is built, and show in
            // the header on its first page.
            string nomeUsuario = Ambiente.ObterInstancia().NomeUsuario.ToString();
            string dataDoSistema = System.DateTime.Now.ToString();
            // Declara variáveis usadas no Relatório
            string filtros = "";
            // Running sums for the totals row, one for each money column. They add the unrounded
            // parsed values, so a total can differ by a cent from the sum of the rounded figures
            // shown in the rows.
            double totalGeralValorProduto = 0;
            double totalGeralValorDesconto = 0;
            double totalGeralValorVenda = 0;
            double totalGeralDevolucao = 0;
            double totalGeralFrete = 0;
            double totalGeralDesp = 0;
            double totalGeralST = 0;
            double totalGeralCredito = 0;

            //////MONTANDO O CABEÇALHO DO RELATÓRIO
            DataRow objRowEmpresa = null;
            // Fills objRowEmpresa through a ref argument with the row for Ambiente's current
            // company code.
            RelatorioDeVendas_DB objRelatorioDeVendasDB = new RelatorioDeVendas_DB();

            // INFORMAÇOES DE RODAPE OBTIDAS POR MEIO DO CODIGO DA EMPRESA
            objRelatorioDeVendasDB.RetornaEmpresaPorCodigo(Ambiente.ObterInstancia().Empresa, ref objRowEmpresa);

            // When no company row comes back, the header still prints its labels, with every
            // company field as an empty string.
            if (objRowEmpresa != null)
            {
                nomeDaEmpresa = objRowEmpresa["emp_nomefantasia_VC"].ToString();
                CNPJ = objRowEmpresa["emp_cnpj_VC"].ToString();
                Insc_Estadual = objRowEmpresa["emp_IE_VC"].ToString();
                // The address is street, number, district, city and state abbreviation, each
                // converted with ToString and joined with ", ".
                Endereco = objRowEmpresa["emp_logradouro_VC"].ToString() + ", " + objRowEmpresa["emp_numero_VC"].ToString() + ", " + objRowEmpresa["emp_bairro_VC"].ToString() + ", " + objRowEmpresa["emp_nomemunicipio_VC"].ToString() + ", " + objRowEmpresa["uf_abreviatura_CH"].ToString();
                telefones = objRowEmpresa["emp_telefone_VC"].ToString();
                email = objRowEmpresa["emp_email_VC"].ToString();
                site = objRowEmpresa["site_VC"].ToString();
            }
            //CRIAÇÃO DO PDF
            try
            {
                //ORIENTAÇÃO DA PÁGINA LANDSCAPE
                Rectangle rec = new Rectangle(841f, 595f);

                // The three usings dispose in reverse order: writer, then document, then file
                // stream. FileShare.None keeps other readers out until the stream closes, which is
                // why page numbering runs only after this block ends.
                using (FileStream fs = new FileStream(strArquivo, FileMode.Create, FileAccess.Write, FileShare.None))
                using (Document doc = new Document(rec))
                using (PdfWriter writer = PdfWriter.GetInstance(doc, fs))
                {
                    // Open must come before any Add on the document; the page size from rec and
                    // the default 36-point margins apply from here on.
                    doc.Open();

                    // Logo - TabelaBase
                    img = Image.GetInstance(new RelatorioDeVendas_DB().RetornaDiretorioLogoEmpresa());

                    // ScaleAbsolute forces the logo to exactly 100 by 100 points whatever its
                    // aspect ratio. On this landscape page the usable width is 841 - 72 = 769
                    // points, and the logo column below gets 20 % of it, about 153.8 points.
                    img.ScaleAbsolute(100f, 100f);
                    PdfPTable tabelaImagem = new PdfPTable(1);
                    tabelaImagem.WidthPercentage = 100;

                    // The header table takes this cell directly, so the logo sits in the first
                    // header column.
                    PdfPCell cellImagem = new PdfPCell();
                    cellImagem.AddElement(img);
                    cellImagem.HorizontalAlignment = Element.ALIGN_CENTER;

                    tabelaImagem.AddCell(cellImagem);

                    // NOME DA EMPRESA - TabelaBase
                    PdfPTable tabelaNomeEmpresa = new PdfPTable(1);
                    tabelaNomeEmpresa.WidthPercentage = 100;

                    PdfPCell cellNomeEmpresa = new PdfPCell();
                    // One paragraph holds three lines: trade name, then CNPJ and state
                    // registration, then address, then phone, e-mail and site on the third line,
                    // all in 8-point Arial.
                    cellNomeEmpresa.AddElement(new Paragraph(nomeDaEmpresa + Environment.NewLine + "CNPJ: " + CNPJ + " Insc Estadual: " + Insc_Estadual +
                                            Environment.NewLine + "Endereço: " + Endereco +
                                            Environment.NewLine + "Telefone: " + telefones + " E-mail: " + email + " Site: " + site, fonte08Normal));
                    cellNomeEmpresa.BorderWidth = 0;

                    tabelaNomeEmpresa.AddCell(cellNomeEmpresa);

                    // USUARIO E DATA - TabelaBase
                    PdfPTable tabelaUsuarioData = new PdfPTable(1);
                    tabelaUsuarioData.WidthPercentage = 100;

                    PdfPCell cellUsuarioData = new PdfPCell();
                    // A second block of three lines in 7-point Arial, for user, timestamp and the
                    // program version taken from Ambiente at the time of the call.
                    cellUsuarioData.AddElement(new Paragraph("Usuário: " + nomeUsuario + Environment.NewLine + "Data: " + dataDoSistema + Environment.NewLine +
                                                            "Sistema: TORVELIA ERP V." + Ambiente.ObterInstancia().VersaoAtualPrograma, fonte07Normal));

                    PdfPCell cellusuario = new PdfPCell();
                    cellusuario.PaddingTop = 5f;
                    cellusuario.HorizontalAlignment = Element.ALIGN_CENTER;
                    // The border is removed from cellUsuarioData, the cell that goes into
                    // tabelaUsuarioData; cellusuario is never added to a table.
                    cellUsuarioData.BorderWidth = 0;

                    tabelaUsuarioData.AddCell(cellUsuarioData);

                    // CABECALHO UNIFICADO - TabelaBase
                    PdfPTable tabelaCabecalhoTabelaBase = new PdfPTable(3);
                    tabelaCabecalhoTabelaBase.WidthPercentage = 100;
                    // Relative widths: 20, 50 and 30 add up to 100, so the logo, company and user
                    // blocks take 20 %, 50 % and 30 % of the table width.
                    float[] widths = new float[] { 20f, 50f, 30f };
                    tabelaCabecalhoTabelaBase.SetWidths(widths);
                    // The order of the three AddCell calls sets the left-to-right order in the
                    // header row: logo, company, user and date.
                    tabelaCabecalhoTabelaBase.AddCell(cellImagem);
                    tabelaCabecalhoTabelaBase.AddCell(tabelaNomeEmpresa);
                    tabelaCabecalhoTabelaBase.AddCell(tabelaUsuarioData);

                    // TITULO RELATORIO DE VENDAS
                    PdfPTable tabelaTituloRelatorioVendas = new PdfPTable(1);
                    tabelaTituloRelatorioVendas.WidthPercentage = 100;
                    // Centred title, in its own one-column table so that it spans the full width.
                    PdfPCell celltitulorelatorioVendas = new PdfPCell(new Paragraph("RELATÓRIO DE VENDAS", fonte10Normal));

                    celltitulorelatorioVendas.HorizontalAlignment = Element.ALIGN_CENTER;
                    tabelaTituloRelatorioVendas.AddCell(celltitulorelatorioVendas);

                    // TITULO COLUNAS
                    PdfPTable tabelaTituloColunasVendas = new PdfPTable(13);
                    tabelaTituloColunasVendas.WidthPercentage = 100;
                    // These 13 widths add up to 100, one for each column title below. The first
                    // five, 4 + 11 + 7 + 5 + 7, add up to 34, which is the width of the "Totais:"
                    // cell in the totals table.
                    float[] widths1 = new float[] { 4f, 11f, 7f, 5f, 7f, 9f, 8f, 8f, 8f, 8f, 8f, 8f, 9f };
                    tabelaTituloColunasVendas.SetWidths(widths1);

                    // Titles and data share one table, which fills cells left to right and starts
                    // a new row every 13 cells. Each row must add exactly 13 cells, in this order,
                    // or later values shift into the wrong columns. HeaderRows is not set, so when
                    // the table runs onto a second page the titles do not repeat there.
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Emp.", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Data", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Nº Venda", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Origem", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Nº Fiscal", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Produto", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Frete", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Out. Desp.", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("ST", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Devolvido", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Crédito", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Desconto", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Venda", fonte09Normal)));

                    // LINHAS DE PRODUTOS

                    foreach (DataRow dr in DT.Rows)
                    {
                        // Text columns are printed as returned by ToString; a DBNull value prints
                        // as an empty cell.
                        tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph(dr["Emp"].ToString(), fonte08Normal)));
                        // The date text is parsed and printed again with the current culture's
                        // full date and time format. An empty or unparsable value throws
                        // FormatException, which the catch blocks below do not handle, so it
                        // reaches the caller.
                        tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph(DateTime.Parse(dr["DataFinalizacao"].ToString()).ToString(), fonte08Normal)));
                        tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph(dr["Venda"].ToString(), fonte08Normal)));
                        tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph(dr["Origem"].ToString(), fonte08Normal)));
                        tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph(dr["NFe"].ToString(), fonte08Normal)));

                        // Each money value is parsed from its text with the current culture and
                        // shown with the "C" format, so the symbol and the number of decimals come
                        // from the machine's culture. For example, in a culture with two currency
                        // digits, 1.004 is shown as 1.00 with that culture's separators. An empty
                        // value throws FormatException.
                        PdfPCell ValorProduto = new PdfPCell(new Paragraph(double.Parse(dr["ValorProduto"].ToString()).ToString("C"), fonte08Normal));
                        ValorProduto.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorProduto);
                        PdfPCell ValorFrete = new PdfPCell(new Paragraph(double.Parse(dr["ValorFrete"].ToString()).ToString("C"), fonte08Normal));
                        ValorFrete.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorFrete);
                        PdfPCell OutrasDespesas = new PdfPCell(new Paragraph(double.Parse(dr["OutrasDespesas"].ToString()).ToString("C"), fonte08Normal));
                        OutrasDespesas.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(OutrasDespesas);
                        PdfPCell ST = new PdfPCell(new Paragraph(double.Parse(dr["ST"].ToString()).ToString("C"), fonte08Normal));
                        ST.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ST);
                        PdfPCell Devolucao = new PdfPCell(new Paragraph(double.Parse(dr["Devolucao"].ToString()).ToString("C"), fonte08Normal));
                        Devolucao.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(Devolucao);
                        PdfPCell Credito = new PdfPCell(new Paragraph(double.Parse(dr["Credito"].ToString()).ToString("C"), fonte08Normal));
                        Credito.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(Credito);
                        PdfPCell ValorDesconto = new PdfPCell(new Paragraph(double.Parse(dr["ValorDesconto"].ToString()).ToString("C"), fonte08Normal));
                        ValorDesconto.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorDesconto);
                        PdfPCell ValorVenda = new PdfPCell(new Paragraph(double.Parse(dr["ValorVenda"].ToString()).ToString("C"), fonte08Normal));
                        ValorVenda.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorVenda);

                        // Each value is parsed again here and added unrounded. With two currency
                        // digits, two rows of 1.004 show 1.00 each, but their total 2.008 shows as
                        // 2.01.
                        totalGeralValorProduto += double.Parse(dr["ValorProduto"].ToString());
                        totalGeralValorDesconto += double.Parse(dr["ValorDesconto"].ToString());
                        totalGeralValorVenda += double.Parse(dr["ValorVenda"].ToString());
                        totalGeralDevolucao += double.Parse(dr["Devolucao"].ToString());
                        totalGeralFrete += double.Parse(dr["ValorFrete"].ToString());
                        totalGeralDesp += double.Parse(dr["OutrasDespesas"].ToString());
                        totalGeralST += double.Parse(dr["ST"].ToString());
                        totalGeralCredito += double.Parse(dr["Credito"].ToString());
                    }

                    // TOTAIS - RODAPÉ
                    PdfPTable TabelaTotaisRodape;
                    float[] widths2;

                    // Nine columns: a label column plus one for each of the eight money columns of
                    // the data table.
                    TabelaTotaisRodape = new PdfPTable(9);
                    TabelaTotaisRodape.WidthPercentage = 100;
                    // 34 matches the first five data columns together; 9, 8, 8, 8, 8, 8, 8 and 9
                    // repeat the widths of Produto through Venda, so each total sits under its own
                    // column.
                    widths2 = new float[] { 34f, 9f, 8f, 8f, 8f, 8f, 8f, 8f, 9f };
                    TabelaTotaisRodape.SetWidths(widths2);

                    // The totals go in the order of the data columns, Produto, Frete, Out. Desp.,
                    // ST, Devolvido, Crédito, Desconto and Venda, not the order in which the sums
                    // were added up.
                    TabelaTotaisRodape.AddCell(new PdfPCell(new Paragraph("Totais: ", fonte09Normal)));

                    // An empty DT leaves every sum at 0, which "C" shows as zero currency.
                    PdfPCell CelltotalGeralValorProduto = new PdfPCell(new Paragraph(totalGeralValorProduto.ToString("C"), fonte08Normal));
                    CelltotalGeralValorProduto.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralValorProduto);
                    PdfPCell CelltotalGeralFrete = new PdfPCell(new Paragraph(totalGeralFrete.ToString("C"), fonte08Normal));
                    CelltotalGeralFrete.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralFrete);
                    PdfPCell CelltotalGeralDesp = new PdfPCell(new Paragraph(totalGeralDesp.ToString("C"), fonte08Normal));
                    CelltotalGeralDesp.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralDesp);
                    PdfPCell CelltotalGeralST = new PdfPCell(new Paragraph(totalGeralST.ToString("C"), fonte08Normal));
                    CelltotalGeralST.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralST);
                    PdfPCell CelltotalGeralDevolucao = new PdfPCell(new Paragraph(totalGeralDevolucao.ToString("C"), fonte08Normal));
                    CelltotalGeralDevolucao.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralDevolucao);
                    PdfPCell CelltotalGeralCredito = new PdfPCell(new Paragraph(totalGeralCredito.ToString("C"), fonte08Normal));
                    CelltotalGeralCredito.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralCredito);
                    PdfPCell CelltotalGeralValorDesconto = new PdfPCell(new Paragraph(totalGeralValorDesconto.ToString("C"), fonte08Normal));
                    CelltotalGeralValorDesconto.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralValorDesconto);
                    PdfPCell CelltotalGeralValorVenda = new PdfPCell(new Paragraph(totalGeralValorVenda.ToString("C"), fonte08Normal));
                    CelltotalGeralValorVenda.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralValorVenda);

                    // Add table CABECALHO UNIFICADO -- Montagem do PDF
                    doc.Add(tabelaCabecalhoTabelaBase);
                    // A single-space paragraph in 7-point type adds a thin vertical gap between
                    // blocks.
                    doc.Add(new Paragraph(" ", fonte07Normal));
                    doc.Add(tabelaTituloRelatorioVendas);
                    doc.Add(new Paragraph(" ", fonte07Normal));
                    // The data table is added as one element; iText splits it across pages by rows
                    // when it is taller than the space left.
                    doc.Add(tabelaTituloColunasVendas);
                    doc.Add(new Paragraph(" ", fonte07Normal));
                    // Add table TOTAIS RODAPE -- Montagem do PDF
                    doc.Add(TabelaTotaisRodape);

                    // Closing the document finishes the PDF structure and writes it out through
                    // the writer, before the stream is disposed.
                    doc.Close();
                }
                // chamada do codigo que faz paginacao
                PaginacaoPaisagem(strArquivo);
                // Opens the finished file through Process.Start. It runs only after
                // PaginacaoPaisagem has written back the numbered version.
                System.Diagnostics.Process.Start(strArquivo);
            }
            catch (DocumentException ex)
            {
                // The same exception goes to the caller, with its stack trace restarted at this
                // line. Exceptions of other types, such as FormatException, skip both catch blocks
                // and pass through unchanged.
                throw ex;
            }
            catch (IOException ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Stamps page numbers on an existing landscape PDF, in place. It must be called on a
        /// closed file, as GerarRelatorioDeVendas does once its using block has ended.
        /// </summary>
        public void PaginacaoPaisagem(string strArquivo)
        {
            try
            {
                // Reading the whole file into memory first means no handle stays open on the path,
                // so the same path can be overwritten at the end.
                var bytes = File.ReadAllBytes(strArquivo);

                var fonteBase = FontFactory.GetFont("Arial", 12, Font.NORMAL, BaseColor.Black);

                using (var ms = new MemoryStream())
                {
                    // PdfReader works on the byte array, and the stamped copy is written to the
                    // MemoryStream, not to the file.
                    var reader = new PdfReader(bytes);
                    using (PdfStamper stamper = new PdfStamper(reader, ms))
                    {
                        // Pages count from 1 to NumberOfPages, inclusive.
                        var pages = reader.NumberOfPages;
                        for (int i = 1; i <= pages; i++)
                        {
                            // Writes "i/pages" right-aligned so that it ends at x = 800 and sits
                            // on y = 15, inside the 36-point bottom margin, on the under-content
                            // layer beneath the page's own content. For a 3-page report the stamps
                            // read 1/3, 2/3 and 3/3, ending about 41 points from the 841-point
                            // right edge.
                            ColumnText.ShowTextAligned(stamper.GetUnderContent(i), Element.ALIGN_RIGHT, new Phrase(i.ToString() + "/" + pages.ToString(), fonteBase), 800f, 15f, 0);
                        }
                    }

                    // ToArray runs after the stamper is disposed, which is when the stamped PDF is
                    // finished and written to ms. MemoryStream.ToArray still returns the bytes
                    // even if closing the stamper also closed ms.
                    bytes = ms.ToArray();
                }
                // Replaces the original file with the numbered copy at the same path.
                File.WriteAllBytes(strArquivo, bytes);
            }
            catch (Exception exp)
            {
                // Any failure in reading, stamping or writing goes to the caller, with its stack
                // trace restarted here. If the failure comes before WriteAllBytes, the file keeps
                // its unnumbered content.
                throw exp;
            }
        }

        /// <summary>
        /// Writes the daily sales report on a portrait page, one row per DataRow of DT. It has a
        /// date column and the eight money columns, without the Emp, Venda, Origem and NFe columns,
        /// so DT needs only DataFinalizacao and the eight money fields. The file, header, error
        /// handling and opening work as in GerarRelatorioDeVendas.
        /// </summary>
        public void GerarRelatorioDeVendasDiarias(DataTable DT)
        {
            Image img;
            // The file name is "RVD_" plus a number from 0 to 9998, in the same folder, and an
            // earlier file that drew the same number is replaced.
            string caminho = @"C:\Torvelia\Relatorios\";
            string strDiretorioPastaBin = new DirectoryInfo(Environment.CurrentDirectory).Parent?.Parent?.FullName;
            // Cria Arquivo PDF
            string strArquivo = caminho + "RVD_" + new Random().Next(9999).ToString() + ".PDF";
            // ==============================
            // Configurações do PDF
            Font fonte07Normal, fonte08Normal, fonte09Normal, fonte10Normal, fonte11Normal, fonte12Normal, fonte14Normal, FonteNegrito07, FonteNegrito09;
            fonte07Normal = FontFactory.GetFont("Arial", 7);
            fonte08Normal = FontFactory.GetFont("Arial", 8);
            fonte09Normal = FontFactory.GetFont("Arial", 9);
            fonte10Normal = FontFactory.GetFont("Arial", 10);
            fonte11Normal = FontFactory.GetFont("Arial", 11);
            fonte12Normal = FontFactory.GetFont("Arial", 12);
            fonte14Normal = FontFactory.GetFont("Arial", 14);
            FonteNegrito07 = FontFactory.GetFont("Helvetica-Bold", 8);
            FonteNegrito09 = FontFactory.GetFont("Times-Bold", 9);
            //
            //declara variável de empresa
            string nomeDaEmpresa = "";
            string CNPJ = "";
            string telefones = "";
            string email = "";
            string Endereco = "";
            string site = "";
            string Insc_Estadual = "";
            string nomeUsuario = Ambiente.ObterInstancia().NomeUsuario.ToString();
            string dataDoSistema = System.DateTime.Now.ToString();
            // Declara variáveis usadas no Relatório
            double totalGeralValorProduto = 0;
            double totalGeralValorDesconto = 0;
            double totalGeralValorVenda = 0;
            double totalGeralDevolucao = 0;
            double totalGeralFrete = 0;
            double totalGeralDesp = 0;
            double totalGeralST = 0;
            double totalGeralCredito = 0;

            //////MONTANDO O CABEÇALHO DO RELATÓRIO
            DataRow objRowEmpresa = null;
            RelatorioDeVendas_DB objRelatorioDeVendasDB = new RelatorioDeVendas_DB();

            // INFORMAÇOES DE RODAPE OBTIDAS POR MEIO DO CODIGO DA EMPRESA
            objRelatorioDeVendasDB.RetornaEmpresaPorCodigo(Ambiente.ObterInstancia().Empresa, ref objRowEmpresa);

            if (objRowEmpresa != null)
            {
                nomeDaEmpresa = objRowEmpresa["emp_nomefantasia_VC"].ToString();
                CNPJ = objRowEmpresa["emp_cnpj_VC"].ToString();
                Insc_Estadual = objRowEmpresa["emp_IE_VC"].ToString();
                Endereco = objRowEmpresa["emp_logradouro_VC"].ToString() + ", " + objRowEmpresa["emp_numero_VC"].ToString() + ", " + objRowEmpresa["emp_bairro_VC"].ToString() + ", " + objRowEmpresa["emp_nomemunicipio_VC"].ToString() + ", " + objRowEmpresa["uf_abreviatura_CH"].ToString();
                telefones = objRowEmpresa["emp_telefone_VC"].ToString();
                email = objRowEmpresa["emp_email_VC"].ToString();
                site = objRowEmpresa["site_VC"].ToString();
            }
            //CRIAÇÃO DO PDF
            try
            {
                // Width 595 and height 841 give a portrait page. Its usable width is 595 - 72 =
                // 523 points, so the 20 % logo column is about 104.6 points, just wider than the
                // 100-point logo.
                Rectangle rec = new Rectangle(595f, 841f);

                using (FileStream fs = new FileStream(strArquivo, FileMode.Create, FileAccess.Write, FileShare.None))
                using (Document doc = new Document(rec))
                using (PdfWriter writer = PdfWriter.GetInstance(doc, fs))
                {
                    doc.Open();

                    // Logo - TabelaBase
                    img = Image.GetInstance(new RelatorioDeVendas_DB().RetornaDiretorioLogoEmpresa());

                    img.ScaleAbsolute(100f, 100f);
                    PdfPTable tabelaImagem = new PdfPTable(1);
                    tabelaImagem.WidthPercentage = 100;

                    PdfPCell cellImagem = new PdfPCell();
                    cellImagem.AddElement(img);
                    cellImagem.HorizontalAlignment = Element.ALIGN_CENTER;

                    tabelaImagem.AddCell(cellImagem);

                    // NOME DA EMPRESA - TabelaBase
                    PdfPTable tabelaNomeEmpresa = new PdfPTable(1);
                    tabelaNomeEmpresa.WidthPercentage = 100;

                    PdfPCell cellNomeEmpresa = new PdfPCell();
                    cellNomeEmpresa.AddElement(new Paragraph(nomeDaEmpresa + Environment.NewLine + "CNPJ: " + CNPJ + " Insc Estadual: " + Insc_Estadual +
                                            Environment.NewLine + "Endereço: " + Endereco +
                                            Environment.NewLine + "Telefone: " + telefones + " E-mail: " + email + " Site: " + site, fonte08Normal));
                    cellNomeEmpresa.BorderWidth = 0;

                    tabelaNomeEmpresa.AddCell(cellNomeEmpresa);

                    // USUARIO E DATA - TabelaBase
                    PdfPTable tabelaUsuarioData = new PdfPTable(1);
                    tabelaUsuarioData.WidthPercentage = 100;

                    PdfPCell cellUsuarioData = new PdfPCell();
                    cellUsuarioData.AddElement(new Paragraph("Usuário: " + nomeUsuario + Environment.NewLine + "Data: " + dataDoSistema + Environment.NewLine +
                                                            "Sistema: TORVELIA ERP V." + Ambiente.ObterInstancia().VersaoAtualPrograma, fonte07Normal));

                    PdfPCell cellusuario = new PdfPCell();
                    cellusuario.PaddingTop = 5f;
                    cellusuario.HorizontalAlignment = Element.ALIGN_CENTER;
                    cellUsuarioData.BorderWidth = 0;

                    tabelaUsuarioData.AddCell(cellUsuarioData);

                    // CABECALHO UNIFICADO - TabelaBase
                    PdfPTable tabelaCabecalhoTabelaBase = new PdfPTable(3);
                    tabelaCabecalhoTabelaBase.WidthPercentage = 100;
                    float[] widths = new float[] { 20f, 50f, 30f };
                    tabelaCabecalhoTabelaBase.SetWidths(widths);
                    tabelaCabecalhoTabelaBase.AddCell(cellImagem);
                    tabelaCabecalhoTabelaBase.AddCell(tabelaNomeEmpresa);
                    tabelaCabecalhoTabelaBase.AddCell(tabelaUsuarioData);

                    // TITULO RELATORIO DE VENDAS
                    PdfPTable tabelaTituloRelatorioVendas = new PdfPTable(1);
                    tabelaTituloRelatorioVendas.WidthPercentage = 100;
                    // Only the title text differs from the landscape header; the header blocks
                    // above are built the same way.
                    PdfPCell celltitulorelatorioVendas = new PdfPCell(new Paragraph("RELATÓRIO DE VENDAS DIÁRIAS", fonte10Normal));

                    celltitulorelatorioVendas.HorizontalAlignment = Element.ALIGN_CENTER;
                    tabelaTituloRelatorioVendas.AddCell(celltitulorelatorioVendas);

                    // TITULO COLUNAS
                    PdfPTable tabelaTituloColunasVendas = new PdfPTable(9);
                    tabelaTituloColunasVendas.WidthPercentage = 100;
                    // Nine widths adding up to 100: Data at 10, then Produto through Venda. Each
                    // row below must add exactly nine cells to keep the columns aligned.
                    float[] widths1 = new float[] { 10f, 14f, 10f, 10f, 10f, 10f, 11f, 11f, 14f };
                    tabelaTituloColunasVendas.SetWidths(widths1);

                    // These title cells are the first row of the same table the data rows fill.
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Data", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Produto", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Frete", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Out. Desp.", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("ST", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Devolvido", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Crédito", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Desconto", fonte09Normal)));
                    tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph("Venda", fonte09Normal)));

                    // LINHAS DE PRODUTOS

                    foreach (DataRow dr in DT.Rows)
                    {
                        // Shows only the date, in the current culture's short date format.
                        tabelaTituloColunasVendas.AddCell(new PdfPCell(new Paragraph(DateTime.Parse(dr["DataFinalizacao"].ToString()).ToShortDateString(), fonte08Normal)));

                        // Money cells are parsed, formatted with "C" in the current culture and
                        // right-aligned, as in the landscape report; an empty value throws
                        // FormatException.
                        PdfPCell ValorProduto = new PdfPCell(new Paragraph(double.Parse(dr["ValorProduto"].ToString()).ToString("C"), fonte08Normal));
                        ValorProduto.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorProduto);
                        PdfPCell ValorFrete = new PdfPCell(new Paragraph(double.Parse(dr["ValorFrete"].ToString()).ToString("C"), fonte08Normal));
                        ValorFrete.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorFrete);
                        PdfPCell OutrasDespesas = new PdfPCell(new Paragraph(double.Parse(dr["OutrasDespesas"].ToString()).ToString("C"), fonte08Normal));
                        OutrasDespesas.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(OutrasDespesas);
                        PdfPCell ST = new PdfPCell(new Paragraph(double.Parse(dr["ST"].ToString()).ToString("C"), fonte08Normal));
                        ST.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ST);
                        PdfPCell Devolucao = new PdfPCell(new Paragraph(double.Parse(dr["Devolucao"].ToString()).ToString("C"), fonte08Normal));
                        Devolucao.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(Devolucao);
                        PdfPCell Credito = new PdfPCell(new Paragraph(double.Parse(dr["Credito"].ToString()).ToString("C"), fonte08Normal));
                        Credito.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(Credito);
                        PdfPCell ValorDesconto = new PdfPCell(new Paragraph(double.Parse(dr["ValorDesconto"].ToString()).ToString("C"), fonte08Normal));
                        ValorDesconto.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorDesconto);
                        PdfPCell ValorVenda = new PdfPCell(new Paragraph(double.Parse(dr["ValorVenda"].ToString()).ToString("C"), fonte08Normal));
                        ValorVenda.HorizontalAlignment = Element.ALIGN_RIGHT;
                        tabelaTituloColunasVendas.AddCell(ValorVenda);

                        // The unrounded values add up in the same order as the columns; these sums
                        // feed the totals row.
                        totalGeralValorProduto += double.Parse(dr["ValorProduto"].ToString());
                        totalGeralFrete += double.Parse(dr["ValorFrete"].ToString());
                        totalGeralDesp += double.Parse(dr["OutrasDespesas"].ToString());
                        totalGeralST += double.Parse(dr["ST"].ToString());
                        totalGeralDevolucao += double.Parse(dr["Devolucao"].ToString());
                        totalGeralCredito += double.Parse(dr["Credito"].ToString());
                        totalGeralValorDesconto += double.Parse(dr["ValorDesconto"].ToString());
                        totalGeralValorVenda += double.Parse(dr["ValorVenda"].ToString());
                    }

                    // TOTAIS - RODAPÉ
                    PdfPTable TabelaTotaisRodape;
                    float[] widths2;

                    TabelaTotaisRodape = new PdfPTable(9);
                    TabelaTotaisRodape.WidthPercentage = 100;
                    // The widths are the same as those of the data table, so "Totais:" sits under
                    // Data and each total sits under its own money column.
                    widths2 = new float[] { 10f, 14f, 10f, 10f, 10f, 10f, 11f, 11f, 14f };
                    TabelaTotaisRodape.SetWidths(widths2);

                    // The label fills the first of the nine cells, and the eight totals follow in
                    // column order.
                    TabelaTotaisRodape.AddCell(new PdfPCell(new Paragraph("Totais: ", fonte09Normal)));

                    PdfPCell CelltotalGeralValorProduto = new PdfPCell(new Paragraph(totalGeralValorProduto.ToString("C"), fonte08Normal));
                    CelltotalGeralValorProduto.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralValorProduto);
                    PdfPCell CelltotalGeralFrete = new PdfPCell(new Paragraph(totalGeralFrete.ToString("C"), fonte08Normal));
                    CelltotalGeralFrete.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralFrete);
                    PdfPCell CelltotalGeralDesp = new PdfPCell(new Paragraph(totalGeralDesp.ToString("C"), fonte08Normal));
                    CelltotalGeralDesp.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralDesp);
                    PdfPCell CelltotalGeralST = new PdfPCell(new Paragraph(totalGeralST.ToString("C"), fonte08Normal));
                    CelltotalGeralST.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralST);
                    PdfPCell CelltotalGeralDevolucao = new PdfPCell(new Paragraph(totalGeralDevolucao.ToString("C"), fonte08Normal));
                    CelltotalGeralDevolucao.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralDevolucao);
                    PdfPCell CelltotalGeralCredito = new PdfPCell(new Paragraph(totalGeralCredito.ToString("C"), fonte08Normal));
                    CelltotalGeralCredito.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralCredito);
                    PdfPCell CelltotalGeralValorDesconto = new PdfPCell(new Paragraph(totalGeralValorDesconto.ToString("C"), fonte08Normal));
                    CelltotalGeralValorDesconto.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralValorDesconto);
                    PdfPCell CelltotalGeralValorVenda = new PdfPCell(new Paragraph(totalGeralValorVenda.ToString("C"), fonte08Normal));
                    CelltotalGeralValorVenda.HorizontalAlignment = Element.ALIGN_RIGHT;
                    TabelaTotaisRodape.AddCell(CelltotalGeralValorVenda);

                    // Add table CABECALHO UNIFICADO -- Montagem do PDF
                    doc.Add(tabelaCabecalhoTabelaBase);
                    doc.Add(new Paragraph(" ", fonte07Normal));
                    doc.Add(tabelaTituloRelatorioVendas);
                    doc.Add(new Paragraph(" ", fonte07Normal));
                    doc.Add(tabelaTituloColunasVendas);
                    doc.Add(new Paragraph(" ", fonte07Normal));
                    // Add table TOTAIS RODAPE -- Montagem do PDF
                    doc.Add(TabelaTotaisRodape);

                    // The document must be closed and the using block ended before Paginacao reads
                    // the file.
                    doc.Close();
                }
                // chamada do codigo que faz paginacao
                Paginacao(strArquivo);
                // Opens the file only after Paginacao has written back the numbered version.
                System.Diagnostics.Process.Start(strArquivo);
            }
            catch (DocumentException ex)
            {
                // Passed to the caller with the stack trace restarted here; FormatException from
                // the row parsing is not caught and reaches the caller as it is.
                throw ex;
            }
            catch (IOException ex)
            {
                // File-system errors, including a missing report folder, end up here and go to the
                // caller.
                throw ex;
            }
        }

        /// <summary>
        /// Stamps "page/total" on each page of a closed portrait PDF and writes the result back to
        /// the same path. It matches PaginacaoPaisagem in every respect except the x position.
        /// </summary>
        public void Paginacao(string strArquivo)
        {
            try
            {
                // The whole file is loaded so that the reader holds no lock on the path that is
                // overwritten at the end.
                var bytes = File.ReadAllBytes(strArquivo);

                var fonteBase = FontFactory.GetFont("Arial", 12, Font.NORMAL, BaseColor.Black);

                using (var ms = new MemoryStream())
                {
                    var reader = new PdfReader(bytes);
                    using (PdfStamper stamper = new PdfStamper(reader, ms))
                    {
                        var pages = reader.NumberOfPages;
                        for (int i = 1; i <= pages; i++)
                        {
                            // Right-aligned so the text ends at x = 568, about 27 points from the
                            // right edge of a 595-point portrait page, at y = 15 below the body
                            // text. For a 2-page report the stamps read 1/2 and 2/2.
                            ColumnText.ShowTextAligned(stamper.GetUnderContent(i), Element.ALIGN_RIGHT, new Phrase(i.ToString() + "/" + pages.ToString(), fonteBase), 568f, 15f, 0);
                        }
                    }

                    // The stamper has been disposed by now, so ms holds the finished PDF.
                    bytes = ms.ToArray();
                }
                // Overwrites the report file with the page-numbered bytes.
                File.WriteAllBytes(strArquivo, bytes);
            }
            catch (Exception exp)
            {
                // Passed to the caller with the stack trace restarted here; the original file
                // keeps its content unless the error came while WriteAllBytes itself was writing.
                throw exp;
            }
        }
    }
}
