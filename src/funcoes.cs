/*
 * Small static helpers for file hashes, network availability, size formatting, a timestamped log
 * file next to the executable, date strings and checks for processes and services.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Cryptography;

namespace Instalador
{
    public static class funcoes
    {
        public static string CalcularHash(string arquivo)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(arquivo))
            {
                // The digest is written as 32 uppercase hex characters with no dashes, so bytes
                // 0A-1B become "0A1B".
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", "").ToUpper();
            }
        }

        public static bool isinternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        public static string convertebytesmegabytes(double bytes, bool unidade = false)
        {
            // For example, 1572864 bytes gives 1.50, written with the current culture's decimal
            // separator, followed by " MB" when unidade is true.
            return (bytes / 1024d / 1024d).ToString("0.00") + (unidade ? " MB" : "");
        }

        public static void gravalog(string texto, string arquivo = "")
        {
            if (arquivo == "")
                arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "instalador.log");

            File.AppendAllText(arquivo, DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + " " + texto + Environment.NewLine);
        }

        // formato 1: data do MySQL (yyyy-MM-dd); outro: dd/MM/yyyy
        public static string datahoje(int formato, int dias)
        {
            // dias shifts the date from today, so -1 gives yesterday.
            return DateTime.Today.AddDays(dias).ToString(formato == 1 ? "yyyy-MM-dd" : "dd/MM/yyyy");
        }

        public static bool IsProcessOpen(string nome)
        {
            return Process.GetProcessesByName(nome).Length > 0;
        }

        /// <summary>
        /// This returns the same value it puts in the out parameter.
        /// </summary>
        public static bool verificaservicoexiste(out bool servicoexiste, string nome_servico, bool contains)
        {
            servicoexiste = new instalacao().verificaservicoexiste(nome_servico, contains);
            return servicoexiste;
        }
    }
}
