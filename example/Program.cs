using System;
using System.IO;
using BicaRaCom;

namespace Example
{
    /// <summary>
    /// Does the COM host's part: hands the server answer to BicaRaCom as Base64 and prints the chosen template.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string bica_answer = Convert.ToBase64String(File.ReadAllBytes(args[0]));

            IBicaRaCom bica = new BicaRaComImpl();
            bica.Init("example.log", "cs", bica_answer);
            bica.GetTemplate();

            Console.WriteLine("PpId: " + bica.PpId);
            Console.WriteLine("TemplateContent: " + bica.TemplateContent);
        }
    }
}
