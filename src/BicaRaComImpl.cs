/*
 * Exposes a COM object that takes a server answer, lets the user pick one configuration template,
 * and publishes that template's identifier and decoded content. Init decodes the Base64 answer to
 * UTF-8 XML and hands it to ServerCodec.ParseResponse, then keeps the resulting Template list.
 * GetTemplate must follow Init because it reads that list; it chooses directly when the list has
 * one entry and otherwise through a modal TemplateDisplay window. Failures reach the COM caller as
 * BicaRaComException, whose HResult carries an ErrorCode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using BicaRaCom.Utils;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace BicaRaCom
{
    [ComVisible(true)]
    [Guid("2D8C543D-1193-4F1C-961F-94B070357088")]
    [ClassInterface(ClassInterfaceType.None)]
    public class BicaRaComImpl : IBicaRaCom
    {
        List<Template> m_templateList;
        string m_langId;

        /// <summary>
        /// Sizes the window so its client area equals width by height: the width gains two vertical
        /// border widths, and the height gains the caption plus two horizontal border heights. The
        /// window is then centred on the primary screen; for example, a 1920 screen and a 708
        /// window give Left 606.
        /// </summary>
        private void ShowWindow(System.Windows.Controls.UserControl content, int width, int height, bool allow_resize = true)
        {
            System.Windows.Window window = new System.Windows.Window();
            try
            {
                window.Content = content;
                // here we're using ResizeFrame size data, but in fact,
                // these need to be Frame's border sizes - but they seem to be the same
                window.Width = width + 2 * SystemParameters.ResizeFrameVerticalBorderWidth;
                window.Height = height + SystemParameters.WindowCaptionHeight + 2 * SystemParameters.ResizeFrameHorizontalBorderHeight;
                window.ResizeMode = (allow_resize ? ResizeMode.CanResize : ResizeMode.CanMinimize);
                double sWidth = SystemParameters.PrimaryScreenWidth;
                double sHeight = SystemParameters.PrimaryScreenHeight;
                window.Left = (sWidth - window.Width) / 2;
                window.Top = (sHeight - window.Height) / 2;
                // ShowDialog blocks until the window closes, so callers read the control's result
                // only after the user is done; the finally block closes the window only while it
                // is still visible.
                window.ShowDialog();
            }
            finally
            {
                if (window.IsVisible)
                {
                    window.Close();
                }
            }
        }

        private log4net.ILog log =
            log4net.LogManager.GetLogger(
                System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        public string PpId { get; private set; }

        public string TemplateContent { get; private set; }

        public void Init(string logfile, string langId, string bica_answer)
        {
            Utilities.InitLogging(logfile);
            
            log.InfoFormat("Initialized BicaRaCom v{0}",
                System.Reflection.Assembly.GetExecutingAssembly().GetName().Version);

            // bica_answer must be valid Base64 of UTF-8 text; otherwise Convert.FromBase64String
            // throws FormatException before any templates are stored.
            byte[] bica_answer_encoded = Convert.FromBase64String(bica_answer);
            string bica_answer_decoded = Encoding.UTF8.GetString(bica_answer_encoded);

            m_templateList = ServerCodec.ParseResponse(bica_answer_decoded);

            // An answer with status ok but no Configuration elements lands here: the user sees an
            // error box and the caller gets the NoTemplates code.
            if (m_templateList.Count == 0)
            {
                MessageBox.Show("Server nevrátil žádné konfigurace.", "Chyba", MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                log.Info("No templates returned");
                throw new BicaRaComException("Server returned empty template list", BicaRaComException.ErrorCode.NoTemplates);
            }

            m_langId = langId;
        }

        public void GetTemplate()
        {
            Template selected;
            
            if (m_templateList.Count == 1)
            {
                selected = m_templateList[0];
            }
            else
            {
                TemplateDisplay templateDisplay = new TemplateDisplay(m_templateList);
                ShowWindow(templateDisplay, 700, 300, true);
                // IsAccepted is true only after Accept ran with a selected item; closing the
                // window any other way counts as cancellation.
                if (!templateDisplay.IsAccepted())
                {
                    throw new BicaRaComException("User canceled action", BicaRaComException.ErrorCode.UserCanceled);
                }
                selected = templateDisplay.SelectedTemplate;
            }

            PpId = selected.mPpId;
            // The Configuration text is itself Base64 of UTF-8, so it is decoded a second time
            // here.
            TemplateContent = Encoding.UTF8.GetString(Convert.FromBase64String(selected.mContent));
            log.Debug("Success");
        }
    }

    public class BicaRaComException : Exception
    {
        public enum ErrorCode
        {
            UserCanceled = 0x00000001,
            NetworkError = 0x00000002,
            HttpError = 0x00000003,
            InternalError = 0x00000004,
            CertError = 0x00000005,
            NoTemplates = 0x00000006,

            ServerError = 0x000000100
        }

        /// <summary>
        /// The code is added to 0xA0000000, so UserCanceled yields 0xA0000001, and a server error
        /// code 5 (ServerError 0x100 plus 5) yields 0xA0000105.
        /// </summary>
        public BicaRaComException(string msg, ErrorCode code)
            : base(msg)
        {
            // set bits 31 and 29, 0xA0000000
            this.HResult = unchecked((int)0xA0000000) + (int)code;
        }
    }
}
