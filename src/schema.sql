-- Tables read by the report module's SQL, with only the columns it reads.
CREATE TABLE IF NOT EXISTS uf (
  uf_codigo_IN int NOT NULL PRIMARY KEY,
  uf_abreviatura_CH char(2)
);

CREATE TABLE IF NOT EXISTS cidade (
  cid_codigo_IN int NOT NULL PRIMARY KEY,
  cid_nome_VC varchar(100)
);

CREATE TABLE IF NOT EXISTS empresa (
  emp_codigo_IN int NOT NULL PRIMARY KEY,
  emp_abreviatura_VC varchar(20),
  emp_nomefantasia_VC varchar(100),
  emp_cnpj_VC varchar(20),
  emp_IE_VC varchar(20),
  emp_logradouro_VC varchar(100),
  emp_numero_VC varchar(20),
  emp_bairro_VC varchar(60),
  emp_nomemunicipio_VC varchar(60),
  emp_uf_IN int,
  emp_cidade_IN int,
  emp_telefone_VC varchar(40),
  emp_email_VC varchar(100),
  emp_site_VC varchar(100)
);

CREATE TABLE IF NOT EXISTS cliente (
  cli_codigo_IN int NOT NULL PRIMARY KEY,
  cli_nome_VC varchar(100)
);

CREATE TABLE IF NOT EXISTS vendedor (
  ven_codigo_IN int NOT NULL PRIMARY KEY,
  ven_nome_VC varchar(100),
  ven_tipopessoa_IN int,
  ven_cpf_VC varchar(14),
  ven_cnpj_VC varchar(18)
);

CREATE TABLE IF NOT EXISTS pedido (
  ped_codigo_IN int NOT NULL PRIMARY KEY,
  ped_empresa_IN int,
  ped_operacao_IN int,
  ped_cliente_IN int,
  ped_vendedor_IN int,
  ped_status_IN int,
  ped_ativo_BT tinyint,
  ped_excluido_BT tinyint,
  ped_VTEX_NumeroPedido_VC varchar(50),
  ped_datafinalizacao_DT datetime,
  ped_numeronotafiscal_IN int,
  ped_valor_DB double,
  ped_valortotalprodutos_DB double,
  ped_valorst_DB double,
  ped_valoroutrasdespesas_DB double,
  ped_valorfrete_DB double,
  ped_totaldescontopedido_DB double,
  ped_totaldevolvido_DB double,
  ped_creditousado_DB double,
  ped_custo_DB double
);

CREATE TABLE IF NOT EXISTS vendabalcao (
  ved_codigo_IN int NOT NULL PRIMARY KEY,
  ved_empresa_IN int,
  ved_cliente_IN int,
  ved_vendedor_IN int,
  ved_finalizada_BT tinyint,
  ved_excluido_BT tinyint,
  ved_orcamento_BT tinyint,
  ved_datainclusao_DT datetime,
  ved_numeronfce_IN int,
  ved_valorliquido_DB double,
  ved_valorprodutos_DB double,
  ved_valordesconto_DB double,
  ved_totaldevolvido_DB double,
  ved_valorcredito_DB double
);

CREATE TABLE IF NOT EXISTS permissao (
  per_codigo_IN int NOT NULL PRIMARY KEY,
  per_programa_CH char(50),
  per_referencia_CH char(50)
);

CREATE TABLE IF NOT EXISTS permissaosusuario (
  pus_usuario_IN int NOT NULL,
  pus_permissao_IN int NOT NULL,
  PRIMARY KEY (pus_usuario_IN, pus_permissao_IN)
);
