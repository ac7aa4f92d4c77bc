// Stand-in: the environment of the maker's connection library (dllConexao), one shared instance
// whose values come from the program's settings file (App.config).
using System.Configuration;

namespace dllConexao
{
    public class Ambiente
    {
        #region declaração variaveis globais da classe

        private static readonly Ambiente objInstancia = new Ambiente();

        public Conexao Con { get; private set; }
        public int Empresa { get; private set; }
        public int CodigoUsuario { get; private set; }
        public string NomeUsuario { get; private set; }
        public string VersaoAtualPrograma { get; private set; }

        #endregion
        #region Metodos

        private Ambiente()
        {
            Con = new Conexao(ConfigurationManager.ConnectionStrings["Conexao"].ConnectionString);
            Empresa = int.Parse(ConfigurationManager.AppSettings["Empresa"]);
            CodigoUsuario = int.Parse(ConfigurationManager.AppSettings["CodigoUsuario"]);
            NomeUsuario = ConfigurationManager.AppSettings["NomeUsuario"];
            VersaoAtualPrograma = ConfigurationManager.AppSettings["VersaoAtualPrograma"];
        }

        public static Ambiente ObterInstancia()
        {
            return objInstancia;
        }
        #endregion
    }
}
