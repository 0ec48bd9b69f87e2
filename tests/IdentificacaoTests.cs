/*
 * Checks the message and flags that the identificador class leaves on the form when the platform
 * does not recognise the identifier. The demo and full queries differ only in their closing mark
 * ("!" versus "."), so the exact text shows which path set it.
 */
using Xunit;

namespace Instalador.Tests
{
    // The licence platform stand-in refuses every customer.
    public class IdentificacaoTests : Base
    {
        public IdentificacaoTests()
        {
            form._identificador = "12345678000199";
        }

        [Fact]
        public void DemoNaoIdentificada()
        {
            Assert.False(new identificador().consultausuariodemo());
            Assert.Equal("Não foi possível identificar seus dados em nossa plataforma !", form._msgerro);
        }

        [Fact]
        public void CompletaNaoIdentificada()
        {
            Assert.False(new identificador().consultausuariocompleto());
            Assert.Equal("Não foi possível identificar seus dados em nossa plataforma.", form._msgerro);
            Assert.False(form._identificacao_ok);
        }

        [Fact]
        public void TerminalSemBaseOuNaoEncontrado()
        {
            string msg;
            Assert.False(new identificador().verificaterminal(out msg));
            Assert.StartsWith("Sua base de dados não foi encontrada", form._msgerro);

            // Without _basedadosusuario the check stops at the missing database; once a name is
            // set, it goes on and reports the missing terminal through the out parameter instead.
            form._basedadosusuario = "cliente";
            Assert.False(new identificador().verificaterminal(out msg));
            Assert.Equal("Terminal não encontrado !", msg);
            Assert.False(form._terminalencontrado);
        }
    }
}
