/*
 * Entry point. It creates the single principal window, keeps it in form_principal so other code
 * can reach its fields, and runs the message loop on an STA thread. The WebAPI_* strings are
 * static credentials that can be read from anywhere.
 */
using System;
using System.Windows.Forms;
using Instalador.Content.Forms;

namespace Instalador
{
    public static class Program
    {
        public static principal form_principal;

        public static string WebAPI_ClientId = "WEBAPI_CLIENTID_PLACEHOLDER";
        public static string WebAPI_SoftwareId = "WEBAPI_SOFTWAREID_PLACEHOLDER";
        public static string WebAPI_ChavePrivada = "WEBAPI_CHAVEPRIVADA_PLACEHOLDER";

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            form_principal = new principal();
            Application.Run(form_principal);
        }
    }
}
