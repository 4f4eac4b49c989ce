/*
 * Tests BicaRaCom's parsing of server answers, the detail text of a template, and log setup, using
 * xUnit. Two helpers build Base64 payloads and the ICA/Answer envelope, and each test calls
 * ServerCodec.ParseResponse, Template or Utilities directly rather than going through the COM
 * interface.
 */
using System;
using System.IO;
using System.Text;
using BicaRaCom.Utils;
using Xunit;

namespace BicaRaCom.Tests
{
    public class BicaRaComTests
    {
        /// <summary>
        /// Encodes as UTF-8 first, so the Czech letters in names and contents survive the Base64
        /// round trip.
        /// </summary>
        static string B64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Wraps a Body in the ICA and Answer elements that every well-formed answer in these tests
        /// carries.
        /// </summary>
        static string Answer(string body)
        {
            return "<ICA><Answer>" + body + "</Answer></ICA>";
        }

        /// <summary>Init's job: Base64 UTF-8 XML in, one Template per Configuration out.</summary>
        [Fact]
        public void ParseResponse_FlattensConfigurationsInDocumentOrder()
        {
            string bica_answer = B64(Answer("<Body status=\"ok\"><OK>" +
                "<Mandate id=\"1\" name=\"Účetní\">" +
                "<PayParent id=\"P1\" name=\"Novák\">" +
                "<Configuration description=\"první\">" + B64("šablona 1") + "</Configuration>" +
                "<Configuration description=\"druhá\">" + B64("šablona 2") + "</Configuration>" +
                "</PayParent>" +
                "<PayParent id=\"P2\" name=\"Dvořák\"><Configuration description=\"třetí\">" + B64("šablona 3") + "</Configuration></PayParent>" +
                "</Mandate>" +
                "<Mandate id=\"2\" name=\"Mzdy\"><PayParent id=\"P3\" name=\"Svoboda\"><Configuration description=\"čtvrtá\">" + B64("šablona 4") + "</Configuration></PayParent></Mandate>" +
                "</OK></Body>"));

            // Undoes the Base64 and UTF-8 layers here, so ParseResponse itself receives plain XML
            // text.
            var templates = ServerCodec.ParseResponse(Encoding.UTF8.GetString(Convert.FromBase64String(bica_answer)));

            // Each Configuration yields one Template carrying its ancestors, so mandate id "1" and
            // name "Účetní" joined by a space appear three times, once per Configuration beneath
            // it.
            Assert.Equal(new[] { "1 Účetní", "1 Účetní", "1 Účetní", "2 Mzdy" }, templates.ConvertAll(t => t.mMandate));
            Assert.Equal(new[] { "P1", "P1", "P2", "P3" }, templates.ConvertAll(t => t.mPpId));
            Assert.Equal(new[] { "Novák", "Novák", "Dvořák", "Svoboda" }, templates.ConvertAll(t => t.mPpName));
            Assert.Equal(new[] { "první", "druhá", "třetí", "čtvrtá" }, templates.ConvertAll(t => t.mDescription));
            // The content is expected back still Base64-encoded, not decoded to "šablona 2".
            Assert.Equal(B64("šablona 2"), templates[1].mContent);
        }

        [Fact]
        public void ParseResponse_OkWithoutConfigurationsGivesEmptyList()
        {
            // A PayParent with no Configuration contributes nothing, giving an empty list rather
            // than an exception.
            Assert.Empty(ServerCodec.ParseResponse(Answer("<Body status=\"ok\"><OK><Mandate id=\"1\" name=\"M\"><PayParent id=\"P\" name=\"N\"/></Mandate></OK></Body>")));
        }

        [Fact]
        public void ParseResponse_ServerErrorBecomesBicaRaComException()
        {
            var e = Assert.Throws<BicaRaComException>(() => ServerCodec.ParseResponse(
                Answer("<Body status=\"error\"><Error><Code>5</Code><Message>Neplatný požadavek</Message></Error></Body>")));

            Assert.Equal("Neplatný požadavek", e.Message);
            // The unchecked cast is needed because 0xA0000105 is above int.MaxValue and so is
            // typed as uint.
            Assert.Equal(unchecked((int)0xA0000105), e.HResult);
        }

        /// <summary>
        /// The cases are an unknown status "wait", a BICA root instead of ICA, and a Mandate with
        /// only an id.
        /// </summary>
        [Theory]
        [InlineData("<ICA><Answer><Body status=\"wait\"/></Answer></ICA>")]
        [InlineData("<BICA><Answer><Body status=\"ok\"/></Answer></BICA>")]
        [InlineData("<ICA><Answer><Body status=\"ok\"><OK><Mandate id=\"1\"/></OK></Body></Answer></ICA>")]
        public void ParseResponse_MalformedAnswerThrowsArgumentException(string answer)
        {
            Assert.Throws<ArgumentException>(() => ServerCodec.ParseResponse(answer));
        }

        /// <summary>GetTemplate's dialog shows this text for the selected row.</summary>
        [Fact]
        public void Template_DetailTextNamesPayParentAndDescription()
        {
            var template = new Template("1 M", "P1", "Novák", "Faktura", B64("x"));

            // The three lines are joined by "\n"; the mandate and content do not appear.
            Assert.Equal("ID PayParenta: P1\nJméno PayParenta: Novák\nPopis šablony: Faktura", template.ToString());
        }

        [Fact]
        public void InitLogging_WritesToTheGivenFile()
        {
            // A Guid file name keeps each run from reusing an earlier log.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");

            Utilities.InitLogging(path);
            ServerCodec.ParseResponse(Answer("<Body status=\"ok\"/>"));

            // FileShare.ReadWrite lets this open succeed while the logger may still hold the file
            // for writing.
            using (var reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                string log = reader.ReadToEnd();
                Assert.Contains("Logging has been initialized", log);
                Assert.Contains("Body status is ok", log);
            }
        }
    }
}
