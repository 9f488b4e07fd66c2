/*
 * Sends one named XML message from Messages.xml, found beside the executable, to a SmartSystems
 * destination and shows the reply in a window. Load parses the command-line switches and loads the
 * file. The first Activated connects, finds the message, optionally gathers prompted values in a
 * dialog built with FieldCreator, substitutes %name% tokens, and starts a worker thread for the
 * DoAction call. The worker reports back through setters that marshal to the UI thread, and in
 * quiet mode it closes the application. fOnce keeps the connect-and-send path to at most one run,
 * and m_fExiting stops the worker from updating a closing form.
 */
using System;
using Intermec.DeviceManagement.SmartSystem;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Diagnostics;
using System.Text;
using System.Collections;
using System.Reflection;

namespace Intermec.Application.SmartSystems.SendXMLMessageTool
{
	public class SendXMLMessageTool : System.Windows.Forms.Form
	{
        /// <summary>
        /// Win32 calls used by HandleRunningInstance to show, foreground and raise the window.
        /// </summary>
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("User32.dll")]
        static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWinAfter, int X, int Y, int cx, int cy, uint flags);

        private const string   MESSAGE_FILE           = "Messages.xml";		
		// smartsystems registry key location
        private const string   SS_ROOT_PATH_KEY       = @"SOFTWARE\Intermec\SmartSystem";
        // smartsystems registry root path value location
        private const string SS_ROOT_PATH_VALUE      = "SmartSystemPath";
        private const string m_szIQ_CORE_NAME        = "%IQ_CORE_NAME%";
        private const string m_szTRUE_FALSE          = "%True_False%";

        private System.Windows.Forms.StatusBar statusBar1;
        private System.Windows.Forms.StatusBarPanel Status;
        private System.ComponentModel.Container components;

        /// <summary>
        /// Action timeout handed to the API before each DoAction; a Timeout attribute on the
        /// message replaces this default.
        /// </summary>
        private uint m_uiTimeout = 60;
        private string m_AppDir;
        private string m_szDestAppName = "SS_Client";
        private string m_szDestCoreName = "";
        private string m_szMessageName = "";
        private string m_szAction = "";
        /// <summary>
        /// Reply buffer shared by GetEnumList and the worker thread; each call replaces it with a
        /// fresh one.
        /// </summary>
        private System.Text.StringBuilder m_MsgRecved;
        private string m_MessageToSend = "";
        /// <summary>
        /// Maps %name% tokens to replacement text. It is filled first from /v switches and then
        /// from dialog fields, which win on a shared name.
        /// </summary>
        private System.Collections.Hashtable m_htReplacementStrings = new Hashtable();
        private bool m_fQuietMode = false;
        /// <summary>
        /// Set when the form closes or OK is clicked, so the worker skips its UI updates
        /// afterwards.
        /// </summary>
        private bool m_fExiting = false;
        private System.Xml.XmlDocument m_xd = new XmlDocument();
        private SS_ApiEx ss = null;
        private Thread m_SendThread;
        /// <summary>
        /// Prompt dialog filled by FieldCreator; it is shown only if at least one row was added.
        /// </summary>
        private Form Dialog = new Form();
        private string m_InputFileName;
        private System.Windows.Forms.Button btn_ok;
        private System.Windows.Forms.TextBox tb_main;
        /// <summary>
        /// False until the connect-and-send path in Activated has run or been ruled out by Load.
        /// </summary>
        private bool fOnce;

		public SendXMLMessageTool()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // The instance name is unique per process. Example: process id 4660 gives XMLMsgT1234.
            string sApplicationInstance = "XMLMsgT" + Process.GetCurrentProcess().Id.ToString("x");
            ss = new SS_ApiEx(sApplicationInstance);
            byte[] keyval = System.Text.UTF8Encoding.UTF8.GetBytes("<SS_API_KEY>");
            // The API object is set up here, before the first Activated calls Connect on it.
            ss.Init (keyval);
            this.Visible=false;
		}

        /// <summary>
        /// Callable from the worker thread. Off the UI thread it re-invokes itself through Invoke,
        /// which blocks until the UI thread has set the status text.
        /// </summary>
        private void SetText(string text)
        {
            if  (statusBar1.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SetText);
                this.Invoke(d, new object[] { text });
            }
            else
            {
                statusBar1.Panels[0].Text = text;
            }   
        }

        private void SetMessageText(string text)
        {
            // Same marshalling as SetText; the reply is appended under the current text rather
            // than replacing it.
            if (tb_main.InvokeRequired)
            {
                SetTextCallback d = new SetTextCallback(SetMessageText);
                this.Invoke(d, new object[] { text });
            }
            else
                tb_main.Text += "\r\n\r\nResponse Message \r\n" + text;
        }

        /// <summary>
        /// Makes this process's main window visible, foreground and topmost, after first moving to
        /// the UI thread if needed.
        /// </summary>
        private void TopWindow() {
            if (this.InvokeRequired) {
                TopWindowCallback d = new TopWindowCallback(TopWindow);
                this.Invoke(d);
            }
            else { 
                Process current = Process.GetCurrentProcess();

                HandleRunningInstance(current);
            }
        }

        /// <summary>
        /// Application.Exit on the send thread would run Closing there, whose Abort ends that
        /// thread before the quit reaches the message loop, so it is marshalled to the UI thread.
        /// </summary>
        private void ShutDown() {
            if (this.InvokeRequired) {
                ShutDownCallback d = new ShutDownCallback(ShutDown);
                this.Invoke(d);
            }
            else {
                System.Windows.Forms.Application.Exit();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
	protected override void Dispose(bool disposing)
	{
            if (disposing)
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// This method is required for Windows Forms designer support.
		/// Do not change the method contents inside the source code editor. The Forms designer might
		/// not be able to load this method if it was changed manually.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SendXMLMessageTool));
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.Status = new System.Windows.Forms.StatusBarPanel();
            this.btn_ok = new System.Windows.Forms.Button();
            this.tb_main = new System.Windows.Forms.TextBox();
            ((System.ComponentModel.ISupportInitialize)(this.Status)).BeginInit();
            this.SuspendLayout();
            // 
            // statusBar1
            // 
            this.statusBar1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.statusBar1.Dock = System.Windows.Forms.DockStyle.None;
            this.statusBar1.Location = new System.Drawing.Point(3, 283);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.Status});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(586, 22);
            this.statusBar1.TabIndex = 17;
            // 
            // Status
            // 
            this.Status.Name = "Status";
            this.Status.Width = 1000;
            // 
            // btn_ok
            // 
            this.btn_ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btn_ok.Location = new System.Drawing.Point(499, 254);
            this.btn_ok.Name = "btn_ok";
            this.btn_ok.Size = new System.Drawing.Size(75, 23);
            this.btn_ok.TabIndex = 18;
            this.btn_ok.Text = "OK";
            this.btn_ok.UseVisualStyleBackColor = true;
            this.btn_ok.Click += new System.EventHandler(this.btn_ok_Click);
            // 
            // tb_main
            // 
            this.tb_main.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tb_main.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tb_main.Location = new System.Drawing.Point(12, 12);
            this.tb_main.Multiline = true;
            this.tb_main.Name = "tb_main";
            this.tb_main.Size = new System.Drawing.Size(562, 236);
            this.tb_main.TabIndex = 19;
            // 
            // SendXMLMessageTool
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(586, 308);
            this.Controls.Add(this.tb_main);
            this.Controls.Add(this.btn_ok);
            this.Controls.Add(this.statusBar1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "SendXMLMessageTool";
            this.Text = "Send XML Message Tool";
            this.Activated += new System.EventHandler(this.SendXMLMessageTool_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.SendXMLMessageTool_Closing);
            this.Load += new System.EventHandler(this.SendXMLMessageTool_Load);
            ((System.ComponentModel.ISupportInitialize)(this.Status)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        /// <summary>
        /// Replaces the text box with switch help and relabels the button Exit, whose click ends
        /// the application.
        /// </summary>
        void Usage ()
        {
            btn_ok.Text = "Exit";
            string strUsage = "SendXMLMessageTool   /d<dest> /m<msg> {/q /a<app> /v<var=val>\r\n\r\n";
            strUsage += "\t\t<dest>\t\t- SmartSystems Destination\r\n";
            strUsage += "\t\t<msg>\t\t- Message name from Messages.xml file to send\r\n";
            strUsage += "\t\t<app>\t\t- Optional - Destination application name\r\n";
            strUsage += "\t\t<var=val>\t- Optional - Name value pairs for replacement\r\n";
            strUsage += "\t\tq\t\t- Optional - Quite mode\r\n";
            tb_main.Text = strUsage;
            this.Text = "Usage";
        }

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
            try
            {
                // An exception leaving the message loop is shown, and the process ends with exit
                // code 1.
                System.Windows.Forms.Application.Run(new SendXMLMessageTool());
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.Message, "Error");
                Environment.ExitCode = 1;
            }
        }

        /// <summary>
        /// True when no character lies outside A–Z and a–z; an empty string also gives true.
        /// </summary>
        public bool IsAlpha(string strToCheck)
        {
            System.Text.RegularExpressions.Regex objAlphaPattern =
            new System.Text.RegularExpressions.Regex("[^a-zA-Z]");
            return !objAlphaPattern.IsMatch(strToCheck);
        }

        /// <summary>
        /// Same test with digits allowed; an empty string gives true.
        /// </summary>
        public bool IsAlphaNumeric(string strToCheck)
        {
            System.Text.RegularExpressions.Regex objAlphaNumericPattern =
               new System.Text.RegularExpressions.Regex("[^a-zA-Z0-9]");
            return !objAlphaNumericPattern.IsMatch(strToCheck);
        }

        private void SendXMLMessageTool_Load(object sender, System.EventArgs e)
        {
            // The message file is looked up in the executable's own folder, not in the working
            // directory.
            m_AppDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName);
            m_InputFileName = m_AppDir + "\\" + MESSAGE_FILE;

            // check for quiet mode
            foreach (string sItem in System.Environment.GetCommandLineArgs())
            {
                // Switches match by prefix, with the value directly after the two characters and
                // no space. Example: /dCore1 sets destination Core1. The program path from
                // GetCommandLineArgs is tested too.
                if (sItem == "/q") {
                    m_fQuietMode = true;
                    this.WindowState = FormWindowState.Minimized;
                }
                else if (sItem.StartsWith("/a"))
                    m_szDestAppName = sItem.Substring(2);
                else if (sItem.StartsWith("/d"))
                    m_szDestCoreName = sItem.Substring(2);
                else if (sItem.StartsWith("/v")) {
                    // Expects /vname=value; the value may hold '='. Without '=' the value is
                    // empty, and a repeated name keeps the last value.
                    string[] strItems = sItem.Split(new char[] {'='}, 2);
                    // Example: /vPort=COM1 stores COM1 under the key %Port%.
                    string strKey = "%" + strItems[0].Substring(2) + "%";
                    m_htReplacementStrings[strKey] = (strItems.Length > 1) ? strItems[1] : "";
                }
                else if (sItem.StartsWith("/m"))
                    m_szMessageName = sItem.Substring(2);
            }
            // Quiet mode hides the window, so only a minimized, hidden form runs the send.
            if (m_fQuietMode) {
                this.Visible = false;
            }
            else {
                this.Visible = true;
            }

            // A destination is required. Without one only the usage text is shown, and fOnce keeps
            // Activated from connecting or sending.
            if (m_szDestCoreName =="") {
                Usage ();
                fOnce = true;
                return;
            }

            // A load failure is shown to the user and not rethrown; fOnce keeps Activated from
            // connecting or sending.
            try
            {
                // open the message file
                m_xd.Load(m_InputFileName);
            }
            catch
            {
                tb_main.Text = "File - "+ m_InputFileName;
                this.Text = " Missing or invalid!!!";
                btn_ok.Text = "Exit";
                fOnce = true;
            }
        }

        /// <summary>
        /// Shows the process's main window in its normal state with show command 1 and brings it to
        /// the foreground. It then places the window above all non-topmost windows, keeping its
        /// size and position.
        /// </summary>
        public static void HandleRunningInstance(Process instance) 
        {
            ShowWindowAsync(instance.MainWindowHandle, 1);
            SetForegroundWindow(instance.MainWindowHandle); 
            IntPtr HWND_TOPMOST = new IntPtr(-1);
            const uint SWP_NOSIZE = 0x0001;
            const uint SWP_NOMOVE = 0x0002;
            SetWindowPos(instance.MainWindowHandle, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE);
        }

        /// <summary>
        /// m_fExiting is set before the disconnect so a worker that returns meanwhile leaves the UI
        /// alone. The worker is then aborted and joined.
        /// </summary>
        private void SendXMLMessageTool_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            m_fExiting = true;
            statusBar1.Panels[0].Text = "Disconnect from SmartSystems...";
            ss.Disconnect();
            if (m_SendThread != null) 
            {
                m_SendThread.Abort();
                m_SendThread.Join();
            }
        }

        private void SendXMLMessageTool_Activated(object sender, System.EventArgs e)
        {
            // Activated fires every time the window gains focus; the flag limits the work to the
            // first time.
            if (fOnce == false)
            {
                fOnce = true;
                // Any non-zero return code from Connect shows a message box and ends the
                // application.
                uint uiRc = ss.Connect(1000);
                statusBar1.Panels[0].Text = String.Format("Connect rc 0x{0:X4}\r\n", uiRc);
                if (uiRc != 0) {
                    System.Windows.Forms.MessageBox.Show("Unable to open Connection to SmartSystems", "SmartSystems ActiveSync Monitor");
                    System.Windows.Forms.Application.Exit();
                    return;
                }

                // revert white space to false
                m_xd.PreserveWhitespace = false;


                // search for the message
                XmlNode xnMessage = m_xd.SelectSingleNode("//Message[@Name='"+ m_szMessageName +"']");
                // The message is the first Message element anywhere in the file whose Name
                // attribute equals the /m value.
                if (xnMessage == null)
                {
                    tb_main.Text = "Message " + m_szMessageName + " not found";
                    this.Text = "Error";
                    btn_ok.Text = "Exit";
                    return;
                }

                // get the action
                m_szAction = xnMessage.Attributes["Action"].InnerText;

                // get the timeout
                XmlNode xnTimeout = xnMessage.Attributes["Timeout"];
                // The attribute is parsed as int and then cast to uint.
                if (xnTimeout != null)
                    m_uiTimeout = (uint)int.Parse(xnTimeout.InnerText);

                // get to the original message contents
                m_MessageToSend = xnMessage.InnerXml;

                // load the prompts for the message
                tb_main.Text = "Checking for prompted values\r\n";
                // Prompt rows are built on Dialog and laid out from its top.
                FieldCreator fcDialog = new FieldCreator(Dialog);

                
                Dialog.Text = "Select options";
                Dialog.StartPosition = FormStartPosition.CenterParent;

                // A prompt belongs to this message when a child AppliesTo element holds the
                // message name.
                XmlNodeList xnlPromptSets = m_xd.SelectNodes("//PromptSets/Prompt[AppliesTo='" + m_szMessageName + "']");
                if (xnlPromptSets != null)
                {
                    foreach (XmlElement xePrompt in xnlPromptSets)
                    {
                        string strDepends = xePrompt.GetAttribute("Depends");
                        if (strDepends != null)
                        {
						    bool fShowElement = true;
						    // Depends has the form key=value, and the prompt is hidden only when a
						    // /v value for that key exists and differs. Example: Depends
						    // Mode=Serial is hidden by /vMode=USB and shown when no /vMode is
						    // given.
						    string[] dependKeyValue = strDepends.Split('=');

						    string strPromptName = xePrompt.GetAttribute("Name");
						    string strKey = "%" + dependKeyValue[0] + "%";
						    string strValue = (string)m_htReplacementStrings[strKey];
						    if ((strValue != null) && (strValue != dependKeyValue[1]))
							    fShowElement = false;

						    if (fShowElement) 
						    {
							    // get the base from the message XML if it exists
							    XmlNode Value = xePrompt.SelectSingleNode("Value[@Type='Path']");
								    
							    // A Value child of Type Path is sent to the destination as a Get,
							    // and the returned enumerations become a drop-down. An empty
							    // result gives a blank text box instead.
							    if (Value != null) 
							    {
								    string [] EnumList = GetEnumList (Value.InnerXml);
								    if (EnumList.GetLength(0) >0)
                                        fcDialog.AddField( strPromptName, EnumList);
								    else
                                        fcDialog.AddField(strPromptName, "");
							    }
							    else
							    {
								    // Otherwise the fixed Value children become drop-down entries
								    // in document order; a prompt with no Value child gets no row.
								    XmlNodeList xnlValue = xePrompt.SelectNodes("Value");
								    if (xnlValue.Count > 0) {
									    string [] strings = new string[xnlValue.Count];
									    int i = 0;
									    foreach( XmlNode xeValue in xnlValue)
									    {
										    strings[i] = xeValue.InnerText;
										    i++;
									    }
                                        fcDialog.AddField(strPromptName, strings);
								    }
							    }
						    }
                        }
                    }
                }

                // Do the dialog if it is present
                if (Dialog.Controls.Count > 0)
                {
                    // Complete must run before ShowDialog so the dialog has its buttons and size.
                    fcDialog.Complete();

                    DialogResult dr = Dialog.ShowDialog();
                    // Cancel, Escape or closing the dialog all return Cancel and exit without
                    // sending.
                    if (dr == DialogResult.Cancel)
                    {
                        System.Windows.Forms.Application.Exit();
                        return;
                    }
                }


                // Now get all the input data
                foreach ( XmlElement xnPrompt in xnlPromptSets)
                {
                    // A prompt hidden by Depends has no field and keeps its /v value.
                    string strKey = xnPrompt.GetAttribute("Name");
                    
                    string strValue;
                    try {
                        // A dialog value overwrites any /v value of the same name.
                        strValue = fcDialog.GetFieldStringValue(strKey);
                    }
                    catch (System.Collections.Generic.KeyNotFoundException) {
                        continue;
                    }
					// re-add the % signs
					m_htReplacementStrings["%"+strKey+"%"] = strValue;
                }


                // then make the replacements in the message
                tb_main.Text = "Subtitute the replacement variables\r\n";
                // Each token is replaced everywhere in the message text. Example: %Port% mapped to
                // COM1 turns <Port>%Port%</Port> into <Port>COM1</Port>.
                if (m_htReplacementStrings.Keys.Count > 0)
                {
                    foreach (string szKeyToReplace in m_htReplacementStrings.Keys)
                    {
                        m_MessageToSend = m_MessageToSend.Replace(szKeyToReplace, (string)m_htReplacementStrings[szKeyToReplace]);
                    }
                }

                // update the display and send the message
                tb_main.Text = "sending message - " + m_szMessageName + " to " + m_szDestCoreName + ":" + m_szDestAppName + "\r\n\r\n";
                tb_main.Text += m_MessageToSend;

                // DoAction runs off the UI thread so the window keeps pumping messages; Closing
                // aborts and joins this thread.
                m_SendThread = new Thread(new ThreadStart(SendMessageThread));
                m_SendThread.Name = "Send Message Thread";
                m_SendThread.Start( );
            }
        }

        /// <summary>
        /// Runs on the UI thread while prompts are built and blocks until the Get returns or times
        /// out. It shares m_MsgRecved and the timeout with the worker.
        /// </summary>
        private string[] GetEnumList(string szPathXml)
        {
            
            m_MsgRecved = new StringBuilder();
            // Setting Length pads the new buffer with 4096 null characters before it is passed to
            // DoAction.
            m_MsgRecved.Length = 4096;

            SetText("Sending DoAction Get EnumList message");
            ss.ActionTimeout = m_uiTimeout;
            uint uiRc = ss.DoAction(m_szDestCoreName, "Get", szPathXml, m_MsgRecved, m_szDestAppName);
            SetText("Sent DoAction - Get message, rc = " + uiRc.ToString("X"));
            SetMessageText(m_MsgRecved.ToString());
            // A failed call returns an empty array, which the caller turns into a blank text box.
            if (uiRc != 0)
            {
                SetText("DoAction Failed to get " + szPathXml + " EnumList, rc = " + uiRc.ToString("X"));
                return new string[0];
            }

            XmlDocument xdEnum = new XmlDocument();
            xdEnum.XmlResolver = null;
            try
            {
                // The reply comes back entity-escaped and is unescaped before parsing. "&amp;" is
                // not converted.
                m_MsgRecved.Replace("&lt;","<");
                m_MsgRecved.Replace("&gt;",">");
                m_MsgRecved.Replace("&quot;","\"");
                m_MsgRecved.Replace("&apos;","'");
                xdEnum.LoadXml(m_MsgRecved.ToString());
            }
            catch 
            {
                SetText("Failed to load XML -  " + m_MsgRecved + ", rc = " + uiRc.ToString("X"));
                return new string[0];
            }

            XmlNodeList xnlEnumerations = xdEnum.SelectNodes("//Enumeration");
            if (xnlEnumerations == null)
            {
                SetText("Returned XML does not contain Enumeration(s) -  " + m_MsgRecved + ", rc = " + uiRc.ToString("X"));
                return new string[0];
            }

            // Each Enumeration element's Value attribute becomes one entry, in document order.
            string [] strEnumList = new string[xnlEnumerations.Count];
            int index = 0;
            foreach (XmlElement xeEnum in xnlEnumerations)
            {
                strEnumList[index] = xeEnum.Attributes["Value"].Value;
                index++;
            }

            return strEnumList;
        }

        /// <summary>
        /// Worker body: sends the configured action with the substituted message and, unless the
        /// form is closing, shows the return code and reply.
        /// </summary>
        private void SendMessageThread()
        {
            m_MsgRecved = new StringBuilder();
            m_MsgRecved.Length = 4096;

            SetText("Sending DoAction - " + m_szAction + " message");
            ss.ActionTimeout = m_uiTimeout;
            uint uiRc = ss.DoAction(m_szDestCoreName, m_szAction, m_MessageToSend, m_MsgRecved, m_szDestAppName);
            if (m_fExiting == false)
            {
                SetText("Sent DoAction - " + m_szAction + " message, rc = " + uiRc.ToString("X"));
                SetMessageText(m_MsgRecved.ToString());

                // In quiet mode a failure stays on screen for 10 seconds before shutdown, while
                // success shuts down at once.
                if ((uiRc != 0) && (m_fQuietMode))
                    Thread.Sleep(10000);

                if (m_fQuietMode)
                {
                    ShutDown();
                }
            }
        }

        /// <summary>
        /// Delegate types the setters use to re-invoke themselves on the UI thread.
        /// </summary>
        private delegate void SetTextCallback(string text);
        private delegate void ShutDownCallback();
        private delegate void TopWindowCallback();
        /// <summary>
        /// m_fExiting is set before exiting so a still-running worker skips its UI updates.
        /// </summary>
        private void btn_ok_Click(object sender, System.EventArgs e) {
            m_fExiting = true;
            System.Windows.Forms.Application.Exit();
        }
    }
}
