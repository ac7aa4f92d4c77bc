// Stand-in: a small working replacement of the maker's connection library (dllConexao), with
// only what the report module calls. It runs the module's SQL on MariaDB through MySqlConnector.
using System.Data;
using MySqlConnector;

namespace dllConexao
{
    public class Conexao
    {
        #region declaração variaveis globais da classe

        private string strConexao;

        #endregion
        #region Metodos

        public Conexao(string pConexao)
        {
            strConexao = pConexao;
        }

        public void ExecutarQuery(string pQuery, ref DataTable pDT)
        {
            using (MySqlConnection objConexao = new MySqlConnection(strConexao))
            using (MySqlDataAdapter objAdaptador = new MySqlDataAdapter(pQuery, objConexao))
            {
                objAdaptador.Fill(pDT);
            }
        }

        public void ExecutarQuery(string pQuery, ref DataRow pDR)
        {
            DataTable DT = new DataTable();
            ExecutarQuery(pQuery, ref DT);
            if (DT.Rows.Count == 0)
                pDR = null;
            else
                pDR = DT.Rows[0];
        }
        #endregion
    }
}
