/*
 * Builds a sales-report filter window in code and hands its filter values to the report data class
 * and the PDF writer. The constructor places each control through AdicionarControle and wires the
 * events. On Load the user's permission is checked, and the window closes if it is denied. Leaving
 * the seller or client box looks that code up and shows the name beside it. Both buttons read the
 * filters through RetornaDadosDoRelatorio, which picks the daily or the per-sale query, pass the
 * table to the PDF class and show any exception's message in a box.
 */
using System;
using System.Data;
using System.Windows.Forms;
using dllConexao;

namespace RelatorioDeVendas
{
    public class frmRelatorioDeVendas : Form
    {
        #region declaração variaveis globais da classe

        /// <summary>
        /// One data object serves the permission check, both name lookups and both report queries
        /// for the whole life of the form.
        /// </summary>
        private RelatorioDeVendas_DB objRelatorioDeVendasDB = new RelatorioDeVendas_DB();

        /// <summary>
        /// The filter controls are internal fields created at declaration, so the tests can set
        /// them and read the name labels without showing the form.
        /// </summary>
        internal CheckBox chkFiltrarPorData = new CheckBox();
        internal DateTimePicker dtpDaData = new DateTimePicker();
        internal DateTimePicker dtpAteData = new DateTimePicker();
        internal TextBox txtOperacoes = new TextBox();
        internal TextBox txtEmpresas = new TextBox();
        internal TextBox txtVendedor = new TextBox();
        internal Label lblNomeVendedor = new Label();
        internal TextBox txtCliente = new TextBox();
        internal Label lblNomeCliente = new Label();
        internal CheckBox chkLojaFisica = new CheckBox();
        internal CheckBox chkTelevendas = new CheckBox();
        internal CheckBox chkEcommerce = new CheckBox();
        internal CheckBox chkSomenteNFE = new CheckBox();

        #endregion
        #region Metodos

        public frmRelatorioDeVendas()
        {
            Text = "Relatório de Vendas";
            ClientSize = new System.Drawing.Size(480, 330);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            chkFiltrarPorData.Text = "Filtrar por data";
            // Each call gives x, y and width; labels sit at x 12 and inputs at x 140, with text
            // rows 32 pixels apart (50, 82, 114, 146).
            AdicionarControle(chkFiltrarPorData, 12, 12, 120);
            AdicionarControle(dtpDaData, 140, 12, 150);
            AdicionarControle(dtpAteData, 300, 12, 150);
            dtpDaData.Format = DateTimePickerFormat.Short;
            dtpAteData.Format = DateTimePickerFormat.Short;

            AdicionarControle(new Label { Text = "Operações:" }, 12, 50, 120);
            AdicionarControle(txtOperacoes, 140, 48, 310);
            AdicionarControle(new Label { Text = "Empresas:" }, 12, 82, 120);
            AdicionarControle(txtEmpresas, 140, 80, 310);
            AdicionarControle(new Label { Text = "Vendedor:" }, 12, 114, 120);
            AdicionarControle(txtVendedor, 140, 112, 80);
            AdicionarControle(lblNomeVendedor, 230, 114, 220);
            AdicionarControle(new Label { Text = "Cliente:" }, 12, 146, 120);
            AdicionarControle(txtCliente, 140, 144, 80);
            AdicionarControle(lblNomeCliente, 230, 146, 220);

            chkLojaFisica.Text = "Loja Física";
            chkTelevendas.Text = "Televendas";
            chkEcommerce.Text = "E-commerce";
            chkSomenteNFE.Text = "Somente NF-e";
            // All three sale channels start checked and NF-e only starts unchecked; the form tests
            // expect this default to list every kind of sale.
            chkLojaFisica.Checked = true;
            chkTelevendas.Checked = true;
            chkEcommerce.Checked = true;
            AdicionarControle(chkLojaFisica, 12, 186, 110);
            AdicionarControle(chkTelevendas, 130, 186, 110);
            AdicionarControle(chkEcommerce, 248, 186, 110);
            AdicionarControle(chkSomenteNFE, 12, 218, 150);

            Button btnRelatorioDeVendas = new Button { Text = "Relatório de Vendas" };
            Button btnVendasDiarias = new Button { Text = "Vendas Diárias" };
            AdicionarControle(btnRelatorioDeVendas, 140, 270, 150);
            AdicionarControle(btnVendasDiarias, 300, 270, 150);

            // Load fires only when the form is first shown, so constructing it, as the tests do,
            // skips the permission check.
            Load += frmRelatorioDeVendas_Load;
            txtVendedor.Leave += txtVendedor_Leave;
            txtCliente.Leave += txtCliente_Leave;
            btnRelatorioDeVendas.Click += btnRelatorioDeVendas_Click;
            btnVendasDiarias.Click += btnVendasDiarias_Click;
        }

        /// <summary>
        /// Sets the control's position and width, keeps its default height, and adds it to the
        /// form.
        /// </summary>
        private void AdicionarControle(Control pControle, int pX, int pY, int pLargura)
        {
            pControle.Location = new System.Drawing.Point(pX, pY);
            pControle.Width = pLargura;
            Controls.Add(pControle);
        }

        private void frmRelatorioDeVendas_Load(object sender, EventArgs e)
        {
            // The user code comes from the shared environment instance; the program and reference
            // strings must match the permission rows, as the frmRelatorioDeVendas/ACESSAR pair in
            // the permission test does.
            if (!objRelatorioDeVendasDB.VerificaSeUsuarioTemPermissao(Ambiente.ObterInstancia().CodigoUsuario, "frmRelatorioDeVendas", "ACESSAR"))
            {
                MessageBox.Show("Usuário sem permissão para acessar o Relatório de Vendas.");
                Close();
            }
        }

        internal void txtVendedor_Leave(object sender, EventArgs e)
        {
            // A code with no row leaves the reference null and blanks the label; in the tests,
            // code 99 clears both names this way.
            DataRow objRowVendedor = null;
            objRelatorioDeVendasDB.RetornaroVendedorPorCodigo(RetornaCodigo(txtVendedor), ref objRowVendedor);
            lblNomeVendedor.Text = objRowVendedor == null ? "" : objRowVendedor["ven_nome_VC"].ToString();
        }

        internal void txtCliente_Leave(object sender, EventArgs e)
        {
            DataRow objRowCliente = null;
            objRelatorioDeVendasDB.RetornarClientePorCodigo(RetornaCodigo(txtCliente), ref objRowCliente);
            lblNomeCliente.Text = objRowCliente == null ? "" : objRowCliente["cli_nome_VC"].ToString();
        }

        private void btnRelatorioDeVendas_Click(object sender, EventArgs e)
        {
            try
            {
                // Any failure while querying or writing the PDF, such as the ArgumentException the
                // tests expect for a company list of 1,x, is shown as a message.
                new RelatorioDeVendasPDF().GerarRelatorioDeVendas(RetornaDadosDoRelatorio(false));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btnVendasDiarias_Click(object sender, EventArgs e)
        {
            try
            {
                new RelatorioDeVendasPDF().GerarRelatorioDeVendasDiarias(RetornaDadosDoRelatorio(true));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Both branches pass the same twelve filters; only pDiarias picks the daily or the
        /// per-sale query. Lists are trimmed, so " 1 " works as company 1, and the dates are sent
        /// even when chkFiltrarPorData is off, with the flag telling the query whether to use them.
        /// </summary>
        internal DataTable RetornaDadosDoRelatorio(bool pDiarias)
        {
            DataTable DT = new DataTable();
            if (pDiarias)
                objRelatorioDeVendasDB.RetornaRelatorioDeVendasDiarias(ref DT, chkFiltrarPorData.Checked, dtpDaData.Value, dtpAteData.Value, txtOperacoes.Text.Trim(), txtEmpresas.Text.Trim(),
                                                RetornaCodigo(txtVendedor), RetornaCodigo(txtCliente), chkLojaFisica.Checked, chkTelevendas.Checked, chkEcommerce.Checked, chkSomenteNFE.Checked);
            else
                objRelatorioDeVendasDB.RetornaRelatorioDeVendas(ref DT, chkFiltrarPorData.Checked, dtpDaData.Value, dtpAteData.Value, txtOperacoes.Text.Trim(), txtEmpresas.Text.Trim(),
                                                RetornaCodigo(txtVendedor), RetornaCodigo(txtCliente), chkLojaFisica.Checked, chkTelevendas.Checked, chkEcommerce.Checked, chkSomenteNFE.Checked);
            return DT;
        }

        /// <summary>
        /// TryParse leaves 0 when the text is empty, non-numeric or beyond int range, and its
        /// result is ignored, so 0 means no code; the tests show seller 0 filters nothing.
        /// </summary>
        private static int RetornaCodigo(TextBox pCampo)
        {
            int intCodigo;
            int.TryParse(pCampo.Text.Trim(), out intCodigo);
            return intCodigo;
        }
        #endregion
    }
}
