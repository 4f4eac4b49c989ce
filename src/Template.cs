/*
 * Holds one selectable configuration: its pay-parent identifier and name, its description, its
 * mandate label and its still-encoded content.
 */
using System;

namespace BicaRaCom
{
    public class Template
    {
        public string mPpId { get; set; }
        public string mPpName { get; set; }
        public string mDescription { get; set; }
        public string mContent { get; set; }
        public string mMandate { get; set; }

        public Template()
        {
        }

        public Template(string mandate, string pp_id, string pp_name,
            string description, string content)
        {
            this.mPpId = pp_id;
            this.mPpName = pp_name;
            this.mDescription = description;
            this.mContent = content;
            this.mMandate = mandate;
        }

        public override string ToString()
        {
            // Produces three lines, labelled in Czech, with the pay-parent identifier, the
            // pay-parent name and the description; the mandate and content are left out.
            return String.Format("ID PayParenta: {0}\nJméno PayParenta: {1}\nPopis šablony: {2}",
                mPpId, mPpName, mDescription);
        }
    }
}
