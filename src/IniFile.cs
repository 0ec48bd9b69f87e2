/*
 * Sets one key in one section of a text ini file by rewriting the whole file. Section and key
 * names match case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Instalador
{
    // Arquivo .ini gravado em codigo gerenciado, como o WritePrivateProfileString do Windows.
    public class IniFile
    {
        private readonly string arquivo;

        public IniFile(string arquivo)
        {
            this.arquivo = arquivo;
        }

        public void IniWriteString(string secao, string chave, string valor)
        {
            List<string> linhas = File.Exists(arquivo) ? File.ReadAllLines(arquivo).ToList() : new List<string>();
            string linha = chave + "=" + valor;

            int inicio = linhas.FindIndex(l => l.Trim().Equals("[" + secao + "]", StringComparison.OrdinalIgnoreCase));
            if (inicio < 0)
            {
                linhas.Add("[" + secao + "]");
                linhas.Add(linha);
            }
            else
            {
                // The section ends at the next line starting with "[" or at the end of the file.
                // For "[A]", "x=1", "[B]", writing A/y=2 inserts "y=2" just before "[B]".
                int fim = linhas.FindIndex(inicio + 1, l => l.TrimStart().StartsWith("["));
                if (fim < 0)
                    fim = linhas.Count;

                // Only the lines between the header and fim are searched. The first line whose
                // text before '=' matches is replaced.
                int pos = linhas.FindIndex(inicio + 1, fim - inicio - 1, l => l.Split('=')[0].Trim().Equals(chave, StringComparison.OrdinalIgnoreCase));
                if (pos < 0)
                    linhas.Insert(fim, linha);
                else
                    linhas[pos] = linha;
            }

            File.WriteAllLines(arquivo, linhas);
        }
    }
}
