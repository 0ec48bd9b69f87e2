/*
 * Identifies the installing customer against a remote platform and copies what it finds into
 * fields of Program.form_principal. Every method builds SQL text from those shared fields, runs it
 * through WebAPI.SQLExecutePlatLiveSYS, and blocks on the result. Each method returns false on
 * failure, with a message in _msgerro or an out parameter. consultausuariocompleto runs its
 * queries in a fixed order. The user row supplies _codrede and _codusuario for the status query,
 * and that query supplies _basedadosusuario for the terminal query. verificaterminal repeats the
 * terminal query, so it depends on _basedadosusuario already being set.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.IO.Compression;

using Microsoft.Win32;
using Microsoft.VisualBasic.Devices;

using System.Data;
using System.Web;
using System.Net.Http;

using Instalador.Content.Forms;

namespace Instalador {
    /// <summary>
    /// The methods read no instance fields of this class. Inputs such as _identificador,
    /// _tpidentificador, _codsoftware and _idterminal come from Program.form_principal, and results
    /// are written back there.
    /// </summary>
    public class identificador{
        public string _identificador = "";
        public string _codusuario = "";
        public string _nomeusuario = "";
        public int _tpidentificacao;

        /// <summary>
        /// Prepares a value for a single-quoted SQL literal by doubling backslashes and single
        /// quotes, so O'Brien becomes O''Brien and a\b becomes a\\b. A null input is returned as
        /// null.
        /// </summary>
        private static string sqlstr(string valor) {
            if (valor == null) {
                return valor;
            }
            return valor.Replace("\\", "\\\\").Replace("'", "''");
        }

        /// <summary>
        /// Looks up a demonstration customer by the chosen identifier and fills the form's customer
        /// fields. It fails when the query errors, no row matches, or the copy is already marked as
        /// installed.
        /// </summary>
        public bool consultausuariodemo() {
            // The branch is forced to "01" before the query runs, so it stays set even when the
            // lookup fails.
            Program.form_principal._filialusuario = "01";

            string sql = "SELECT cnpj,nome,razao,endereco,numero,bairro,complemento,cidade,cep,estado,email,telefone,celular,fax,responsavel,instalado,terminal,datainstala,horainstala FROM gallavan_ixtedex.clientes_demo ";
            // _tpidentificador selects the column: 0 is cnpj, 1 is chaveativacao, 2 is email. Any
            // other value adds no WHERE clause, so LIMIT 1 returns one unfiltered row.
            if (Program.form_principal._tpidentificador == 0) {
                sql += " WHERE cnpj='" + sqlstr(Program.form_principal._identificador) + "'";
            } else
             if (Program.form_principal._tpidentificador == 1) {
                sql += " WHERE chaveativacao='" + sqlstr(Program.form_principal._identificador) + "'";
            } else
             if (Program.form_principal._tpidentificador == 2) {
                sql += " WHERE email='" + sqlstr(Program.form_principal._identificador) + "'";
            }
            sql += " LIMIT 1";

            // .Result blocks the calling thread until the web call finishes.
            QueryObj response = WebAPI.SQLExecutePlatLiveSYS(sql, Program.WebAPI_ClientId, Program.WebAPI_SoftwareId, Program.WebAPI_ChavePrivada).Result;

            if (!response.Error.IsError) {
                if (response.Structure.TableObj.Rows.Count > 0) {
                    DataRow row = response.Structure.TableObj.Rows[0];
                    // A stored "1" rejects the copy. Any other value, including an empty string
                    // from a NULL column, counts as not installed.
                    if (row["instalado"].ToString() == "1") {
                        Program.form_principal._msgerro = "Cópia de demonstração já instalada anteriormente.";
                        return false;
                    } else {
                        Program.form_principal._cnpjusuario = row["cnpj"].ToString();
                        Program.form_principal._nomeusuario = row["nome"].ToString();
                        Program.form_principal._razaousuario = row["razao"].ToString();
                        Program.form_principal._endereco = row["endereco"].ToString();
                        Program.form_principal._numero = row["numero"].ToString();
                        Program.form_principal._bairro = row["bairro"].ToString();
                        Program.form_principal._complemento = row["complemento"].ToString();
                        Program.form_principal._cidade = row["cidade"].ToString();
                        Program.form_principal._cep = row["cep"].ToString();
                        Program.form_principal._estado = row["estado"].ToString();
                        Program.form_principal._email = row["email"].ToString();
                        Program.form_principal._telefone = row["telefone"].ToString();
                        Program.form_principal._celular = row["celular"].ToString();
                        Program.form_principal._fax = row["fax"].ToString();
                        Program.form_principal._responsavel = row["responsavel"].ToString();
                    }
                } else {
                    // A missing row and a failed query show the same message, so the user cannot
                    // tell them apart from the text alone.
                    Program.form_principal._msgerro = "Não foi possível identificar seus dados em nossa plataforma !";
                    return false;
                }
            } else {
                Program.form_principal._msgerro = "Não foi possível identificar seus dados em nossa plataforma !";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Identifies a full customer in three steps: the user row, the platform status rows, and
        /// the terminal table in the user's own database. Each failure sets _msgerro and
        /// _identificacao_ok = false. Later steps rely on fields stored by earlier ones, so the
        /// order of the queries matters.
        /// </summary>
        public bool consultausuariocompleto() {
            string sql = "";
            string txtstatus = "";

            // Both joins are LEFT JOINs, so rd_ativo, complemento, ie and im may be NULL. DataRow
            // values of DBNull turn into "" through ToString, so a user with no network row passes
            // the rd_ativo == "0" check.
            sql = "select u.ativo as us_ativo,r.ativo as rd_ativo,u.cod_rede,u.codigo AS codusuario,u.filial,u.chaveprivada,u.cnpj,u.nome,u.razao,u.endereco,u.numero,u.bairro,u.cidade,u.cep,u.estado,u.email,u.ddd1,u.fone1,u.ddd2,u.fone2,u.responsavel,c.complemento,c.ie,c.im ";
            sql += " FROM  livesys.usuario_cab u ";
            sql += " LEFT JOIN livesys.rede_cab r ON u.cod_rede=r.codigo  ";
            sql += " LEFT JOIN gallavan_ixtedex.clientes c ON u.codigo=c.codint ";
            // Here 0 matches u.cnpj and 1 matches u.codigo, after trimming the identifier. Other
            // values leave the query without a filter.
            if (Program.form_principal._tpidentificador == 0) {
                sql += " WHERE u.cnpj='" + sqlstr(Program.form_principal._identificador.Trim()) + "'";
            } else
             if (Program.form_principal._tpidentificador == 1) {
                sql += " WHERE u.codigo='" + sqlstr(Program.form_principal._identificador.Trim()) + "'";
            }
            sql += " LIMIT 1";
            QueryObj response = WebAPI.SQLExecutePlatLiveSYS(sql, Program.WebAPI_ClientId, Program.WebAPI_SoftwareId, Program.WebAPI_ChavePrivada).Result;
            if (response.Error.IsError) {
                Program.form_principal._msgerro = "Não foi possível retornar seus dados.\n" + response.Error.MsgError;
                Program.form_principal._identificacao_ok = false;
                return false;
            } else {
                if (response.Structure.TableObj.Rows.Count > 0) {
                    DataRow row = response.Structure.TableObj.Rows[0];
                    // The user's own active flag is checked before the network's, so an inactive
                    // user reports the user message even when the network is also inactive.
                    if (row["us_ativo"].ToString() == "0") {
                        Program.form_principal._msgerro = "Usuário está inativo !";
                        Program.form_principal._identificacao_ok = false;
                        return false;
                    } else
                    if (row["rd_ativo"].ToString() == "0") {
                        Program.form_principal._msgerro = "Rede do usuário está inativa !";
                        Program.form_principal._identificacao_ok = false;
                        return false;
                    } else {
                        Program.form_principal._codrede = row["cod_rede"].ToString();
                        Program.form_principal._codusuario = row["codusuario"].ToString();
                        Program.form_principal._filialusuario = row["filial"].ToString();
                        Program.form_principal._chaveprivadausuario = row["chaveprivada"].ToString();
                        Program.form_principal._cnpjusuario = row["cnpj"].ToString();
                        Program.form_principal._nomeusuario = row["nome"].ToString();
                        Program.form_principal._razaousuario = row["razao"].ToString();
                        Program.form_principal._endereco = row["endereco"].ToString();
                        Program.form_principal._numero = row["numero"].ToString();
                        Program.form_principal._bairro = row["bairro"].ToString();
                        Program.form_principal._cidade = row["cidade"].ToString();
                        Program.form_principal._cep = row["cep"].ToString();
                        Program.form_principal._estado = row["estado"].ToString();
                        Program.form_principal._email = row["email"].ToString();
                        // Area code and number are trimmed and joined with no separator. For
                        // example, "11 " and " 12345678" become "1112345678".
                        Program.form_principal._telefone = row["ddd1"].ToString().Trim() + row["fone1"].ToString().Trim();
                        Program.form_principal._celular = row["ddd2"].ToString().Trim() + row["fone2"].ToString().Trim();
                        Program.form_principal._responsavel = row["responsavel"].ToString();
                        Program.form_principal._complemento = row["complemento"].ToString();
                        Program.form_principal._ie = row["ie"].ToString();
                        Program.form_principal._im = row["im"].ToString();
                    }
                } else {
                    Program.form_principal._msgerro = "Não foi possível identificar seus dados em nossa plataforma.";
                    Program.form_principal._identificacao_ok = false;
                    return false;
                }
            }

            // Each of the six IF terms matches rows only for its own tipo, each with its own key.
            // Tipo 1 uses the software house, 2 the software house plus software, 3 the network, 4
            // the network plus software, 5 the user, and 6 the user plus software. _codrede and
            // _codusuario were just stored from the first query.
            sql = "select tipo,cod_software,ativo,basedados,filial,caderno_preco ";
            sql += " FROM  livesys.retornadadosusuarioplataforma ";
            sql += " WHERE ";
            //Software House
            sql += " if (tipo = '1',(cod_softhouse = '" + sqlstr(Program.form_principal._codsofthouse) + "' ),FALSE)";
            sql += " OR ";
            //Software House + software
            sql += " if (tipo = '2',(cod_softhouse = '" + sqlstr(Program.form_principal._codsofthouse) + "' AND cod_software='" + sqlstr(Program.form_principal._codsoftware) + "'),FALSE)";
            sql += " OR ";
            //rede
            sql += " if (tipo = '3',cod_rede = '" + sqlstr(Program.form_principal._codrede) + "',FALSE) ";
            sql += " OR ";
            //rede + software
            sql += " if (tipo = '4',cod_rede = '" + sqlstr(Program.form_principal._codrede) + "' AND cod_software='" + sqlstr(Program.form_principal._codsoftware) + "',FALSE)";
            sql += " OR ";
            //usuario
            sql += " if (tipo = '5',cod_usuario = '" + sqlstr(Program.form_principal._codusuario) + "',FALSE)";
            sql += " OR ";
            //usuario + software
            sql += " if (tipo = '6',(cod_usuario = '" + sqlstr(Program.form_principal._codusuario) + "' AND cod_software='" + sqlstr(Program.form_principal._codsoftware) + "'),FALSE)";
            response = WebAPI.SQLExecutePlatLiveSYS(sql, Program.WebAPI_ClientId, Program.WebAPI_SoftwareId, Program.WebAPI_ChavePrivada).Result;
            if (response.Error.IsError) {
                Program.form_principal._msgerro = "Não foi possível retornar seus dados.\n" + response.Error.MsgError;
                Program.form_principal._identificacao_ok = false;
                return false;
            } else {
                if (response.Structure.TableObj.Rows.Count > 0) {
                    // The row's tipo decides which status field receives its ativo value. If
                    // several rows share a tipo, the last one wins, and unknown tipos are ignored.
                    // Status fields for tipos with no row are not reset here, so they keep any
                    // earlier value.
                    for (var tbline = 0; tbline < response.Structure.TableObj.Rows.Count; tbline++) {
                        DataRow row = response.Structure.TableObj.Rows[tbline];
                        string tpstatus = row["tipo"].ToString();
                        switch (tpstatus) {
                            case "1":
                                txtstatus = row["ativo"].ToString();
                                Program.form_principal._status_softhouse = txtstatus;
                                break;
                            case "2":
                                txtstatus = row["ativo"].ToString();
                                Program.form_principal._status_software = txtstatus;
                                break;
                            case "3":
                                txtstatus = row["ativo"].ToString();
                                Program.form_principal._status_rede = txtstatus;
                                break;
                            case "4":
                                txtstatus = row["ativo"].ToString();
                                Program.form_principal._status_softrede = txtstatus;
                                break;
                            case "5":
                                txtstatus = row["ativo"].ToString();
                                Program.form_principal._status_usuario = txtstatus;
                                break;
                            case "6":
                                txtstatus = row["ativo"].ToString();
                                // Only a tipo 6 row supplies the user's database name and
                                // price-list status. Without one, _basedadosusuario is not set
                                // here, and the check below decides whether to stop.
                                Program.form_principal._basedadosusuario = row["basedados"].ToString();
                                Program.form_principal._status_softusuario = txtstatus;
                                Program.form_principal._status_cadernopreco = row["caderno_preco"].ToString();
                                break;
                        }
                    }
                } else {
                    Program.form_principal._msgerro = "Não foi possível identificar seus dados em nossa plataforma.";
                    Program.form_principal._identificacao_ok = false;
                    return false;
                }
            }
            // The checks run in sequence and each "0" overwrites strmsg, so the last failing level
            // sets the message. For example, with software house and user-software both "0", the
            // user-software message is shown.
            string strmsg = "";
            if (Program.form_principal._status_softhouse == "0") {
                strmsg = "Software House inativa !";
            }
            if (Program.form_principal._status_software == "0") {
                strmsg = "Software Inativo !";
            }
            if (Program.form_principal._status_rede == "0") {
                strmsg = "Rede do usuário está inativa !";
            }
            if (Program.form_principal._status_softrede == "0") {
                strmsg = "Software para e rede do usuário está inativo !";
            }
            if (Program.form_principal._status_usuario == "0") {
                strmsg = "Usuário/estabelecimento inativo !";
            }
            if (Program.form_principal._status_softusuario == "0") {
                strmsg = "Software inativo para esse Usuário/estabelecimento !";
            }
            if (strmsg != "") {
                Program.form_principal._msgerro = strmsg;
                Program.form_principal._identificacao_ok = false;
                return false;
            }
            // The database name is used as the schema prefix of terminal_cab, so an empty value
            // stops identification here.
            if (Program.form_principal._basedadosusuario != "") {
                sql = "SELECT seriehd,ativo,tipo FROM " + Program.form_principal._basedadosusuario + ".terminal_cab  WHERE cod_software = '" + sqlstr(Program.form_principal._codsoftware) + "'";
                string serialterminal = "";
                response = WebAPI.SQLExecutePlatLiveSYS(sql, Program.WebAPI_ClientId, Program.WebAPI_SoftwareId, Program.WebAPI_ChavePrivada).Result;
                if (response.Error.IsError) {
                    Program.form_principal._msgerro = "Não foi possível retornar seus dados.\n" + response.Error.MsgError;
                    Program.form_principal._identificacao_ok = false;
                    return false;
                } else {
                    if (response.Structure.TableObj.Rows.Count > 0) {
                        // "3" is the starting value. It remains unless a row's seriehd equals
                        // _idterminal, in which case that row's ativo replaces it.
                        Program.form_principal._status_terminal = "3";
                        for (var tbline = 0; tbline < response.Structure.TableObj.Rows.Count; tbline++) {
                            DataRow row = response.Structure.TableObj.Rows[tbline];
                            serialterminal = row["seriehd"].ToString();
                            txtstatus = row["ativo"].ToString();
                            var tipoterminal = row["tipo"].ToString();
                            // An active row of tipo "2" records a server terminal. The loop keeps
                            // going after a match, so every row is checked, and
                            // _possuiterminalservidor is only ever set to true here.
                            if (tipoterminal == "2" && txtstatus == "1") {
                                Program.form_principal._possuiterminalservidor = true;
                                Program.form_principal._terminalservidor = serialterminal;
                            }
                            // A matching terminal with ativo "0" ends identification with an
                            // error. Any other ativo value becomes the terminal status.
                            if (serialterminal == Program.form_principal._idterminal) {
                                if (txtstatus == "0") {
                                    Program.form_principal._msgerro = "Esse terminal já existe, e está inativo !";
                                    Program.form_principal._identificacao_ok = false;
                                    return false;
                                } else {
                                    Program.form_principal._status_terminal = txtstatus;
                                }
                            }
                        }
                    } else {
                        // An empty terminal table still counts as success. _identificacao_ok
                        // becomes true and the method returns true, while _msgerro holds the
                        // not-found text.
                        Program.form_principal._status_terminal = "3";
                        Program.form_principal._msgerro = "";
                        Program.form_principal._msgerro = "Terminal não encontrado !";
                        Program.form_principal._identificacao_ok = true;
                        return true;
                    }
                }
            } else {
                Program.form_principal._msgerro = "Sua base de dados não foi encontrada. Entre em contato com a equipe de suporte  !.\nTente novamente !";
                Program.form_principal._identificacao_ok = false;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Re-reads the user's terminal table to find this machine's _idterminal. It reports the
        /// outcome through msg and _terminalencontrado rather than _msgerro. Unlike
        /// consultausuariocompleto, an empty table returns false here.
        /// </summary>
        public bool verificaterminal(out string msg) {
            msg = "";
            // Cleared first, so the flag is true only when this call finds an active or non-"0"
            // row for _idterminal.
            Program.form_principal._terminalencontrado = false;
            if (Program.form_principal._basedadosusuario != "") {
                var txtstatus = "0";
                string sql = "SELECT seriehd,ativo,tipo FROM " + Program.form_principal._basedadosusuario + ".terminal_cab  WHERE cod_software = '" + sqlstr(Program.form_principal._codsoftware) + "'";
                string serialterminal = "";
                QueryObj response = WebAPI.SQLExecutePlatLiveSYS(sql, Program.WebAPI_ClientId, Program.WebAPI_SoftwareId, Program.WebAPI_ChavePrivada).Result;
                // The query-error and missing-database paths write _msgerro and _identificacao_ok.
                // The inactive and not-found paths set only msg. All of them return false.
                if (response.Error.IsError) {
                    Program.form_principal._msgerro = "Não foi possível retornar o status do terminal.\n" + response.Error.MsgError;
                    Program.form_principal._identificacao_ok = false;
                    return false;
                } else {
                    if (response.Structure.TableObj.Rows.Count > 0) {
                        Program.form_principal._status_terminal = "3";
                        for (var tbline = 0; tbline < response.Structure.TableObj.Rows.Count; tbline++) {
                            DataRow row = response.Structure.TableObj.Rows[tbline];
                            serialterminal = row["seriehd"].ToString();
                            txtstatus = row["ativo"].ToString();
                            var tipoterminal = row["tipo"].ToString();
                            if (tipoterminal == "2" && txtstatus == "1") {
                                Program.form_principal._possuiterminalservidor = true;
                                Program.form_principal._terminalservidor = serialterminal;
                            }
                            // When a match has a non-"0" ativo, the status is stored and found is
                            // set. Later rows are still scanned for a server terminal.
                            if (serialterminal == Program.form_principal._idterminal) {
                                if (txtstatus == "0") {
                                    msg = "Esse terminal já existe, e está inativo !";
                                    return false;
                                } else {
                                    Program.form_principal._status_terminal = txtstatus;
                                    Program.form_principal._terminalencontrado = true;
                                }
                            }
                        }
                    } else {
                        // With no terminals registered, the status falls back to "3" and the
                        // method reports not found through msg.
                        Program.form_principal._status_terminal = "3";
                        Program.form_principal._terminalencontrado = false;
                        msg = "Terminal não encontrado !";
                        return false;
                    }
                }
            } else {
                // This path also depends on the tipo 6 row that consultausuariocompleto reads. If
                // _basedadosusuario is empty, the terminal check cannot run.
                Program.form_principal._msgerro = "Sua base de dados não foi encontrada. Entre em contato com a equipe de suporte  !.\nTente novamente !";
                Program.form_principal._identificacao_ok = false;
                return false;
            }
            return true;
        }
    }
}
