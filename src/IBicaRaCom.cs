/*
 * COM interface through which a client calls Init, then GetTemplate, and afterwards reads PpId and
 * TemplateContent.
 */
using System;
using System.Runtime.InteropServices;

namespace BicaRaCom
{

    [ComVisible(true)]
    [Guid("CCCDD956-3CDA-4BD2-A0B4-A13B14A5E825")]
    public interface IBicaRaCom
    {
        string PpId { get; }
        
        string TemplateContent { get; }
       
        void Init(
             string logfile,
             string langId,
             string bica_answer);

        void GetTemplate();
    }
}
