/*
 * Starts a node server script as a child process, watches it until its port accepts connections,
 * and shows the outcome in a small window with a tray icon. The child's stdout and stderr lines
 * arrive on background threads and are marshalled to the UI thread, which appends them to a log
 * and scans them through StartupDiagnostic for the first failure code. A timer probes the port,
 * and an exit handler records that the server ended. ShowStatus turns the shared flags and code
 * into the button state and status text, in French or Arabic.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace TordaRel {
/// <summary>
/// The launcher's window: starts the clinic server, shows its guidance and keeps an icon near the
/// clock. Closing the window hides it; only "Quitter" ends the launcher and the server.
/// </summary>
public class LauncherForm:Form{
  const int Port=4780;const string Title="El Mivovik VELMERIX";
  readonly Label status=new Label{ForeColor=Color.FromArgb(190,214,219),BackColor=LauncherCard.Fill,Bounds=new Rectangle(24,64,392,100)};
  readonly ModernButton open=new ModernButton{Primary=true,Text="Ouvrir la clinique",Bounds=new Rectangle(24,184,180,44)},lang=new ModernButton{Dark=true,Bounds=new Rectangle(214,184,100,44)},quit=new ModernButton{Text="Quitter",Bounds=new Rectangle(324,184,92,44)};
  readonly NotifyIcon icon=new NotifyIcon{Icon=SystemIcons.Application,Text=Title,Visible=true};
  readonly Timer poll=new Timer{Interval=500};
  /// <summary>
  /// quitting is volatile because the output and exit handlers read it off the UI thread; code
  /// keeps the first diagnostic seen and is never cleared.
  /// </summary>
  Process server;string log,code;bool arabic,ready,ended;volatile bool quitting;
  public LauncherForm(){
    Text=Title;BackColor=Color.FromArgb(11,24,35);ClientSize=new Size(480,292);FormBorderStyle=FormBorderStyle.FixedSingle;MaximizeBox=false;StartPosition=FormStartPosition.CenterScreen;
    LauncherCard card=new LauncherCard{Bounds=new Rectangle(20,20,440,252)};
    Label title=new Label{Text=Title,Font=new Font(Font.FontFamily,16,FontStyle.Bold),ForeColor=Color.White,BackColor=LauncherCard.Fill,Bounds=new Rectangle(24,20,392,36)};
    foreach(ModernButton b in new[]{open,lang,quit})b.Surface=LauncherCard.Fill;
    card.Controls.AddRange(new Control[]{title,status,open,lang,quit});Controls.Add(card);
    // Mono on Linux does not hand a URL to the browser by itself; xdg-open asks the desktop's browser.
    open.Click+=(s,e)=>{string url="http://localhost:"+Port+"/";if(Environment.OSVersion.Platform==PlatformID.Unix)Process.Start("xdg-open",url);else Process.Start(url);};
    lang.Click+=(s,e)=>{arabic=!arabic;ShowStatus();};
    quit.Click+=(s,e)=>{quitting=true;Close();};
    icon.Click+=(s,e)=>{Show();WindowState=FormWindowState.Normal;Activate();};
    // Readiness is only taken while no code has been seen, so a port held by some other program
    // cannot mark the clinic ready after a failure was reported.
    poll.Tick+=(s,e)=>{if(code==null&&Accepts()){poll.Stop();ready=true;ShowStatus();}};
    ShowStatus();
  }
  /// <summary>Starts the clinic server on Port; its output goes to launcher-startup.log and through StartupDiagnostic.</summary>
  protected override void OnLoad(EventArgs e){
    base.OnLoad(e);string data=Environment.GetEnvironmentVariable("APPDATA");
    // With no APPDATA there is nowhere to keep the log, so no server is started and the code alone
    // drives the status.
    if(string.IsNullOrEmpty(data)){code="APPDATA_UNAVAILABLE";ShowStatus();return;}
    // The log is emptied on every start, so it holds only this run's output.
    data=Path.Combine(data,"ElMivovikVELMERIX");Directory.CreateDirectory(data);log=Path.Combine(data,"launcher-startup.log");File.WriteAllText(log,"");
    string script=Environment.GetEnvironmentVariable("TORDAREL_SERVER");
    // TORDAREL_SERVER, when set, replaces the bundled server/server.js; the path is quoted so
    // spaces survive.
    ProcessStartInfo si=new ProcessStartInfo("node","\""+(string.IsNullOrEmpty(script)?Path.Combine(Application.StartupPath,"server","server.js"):script)+"\""){UseShellExecute=false,CreateNoWindow=true,RedirectStandardOutput=true,RedirectStandardError=true};
    si.EnvironmentVariables["PORT"]=Port.ToString();
    // EnableRaisingEvents is required for Exited to fire at all.
    server=new Process{StartInfo=si,EnableRaisingEvents=true};
    server.OutputDataReceived+=OnOutput;server.ErrorDataReceived+=OnOutput;
    // Exited runs off the UI thread; once quitting, the form may already be closing, so nothing is
    // marshalled back.
    server.Exited+=(s,a)=>{if(!quitting)BeginInvoke((Action)(()=>{ended=true;ready=false;poll.Stop();ShowStatus();}));};
    // Start throws Win32Exception when node cannot be found, reported as ENOENT without waiting
    // for any output.
    try{server.Start();}catch(Win32Exception){server=null;code="ENOENT";ShowStatus();return;}
    server.BeginOutputReadLine();server.BeginErrorReadLine();poll.Start();
  }
  /// <summary>
  /// Every line is logged, but only the first non-null code from Parse is kept; later codes are
  /// ignored.
  /// </summary>
  void OnOutput(object s,DataReceivedEventArgs e){if(e.Data!=null&&!quitting)BeginInvoke((Action)(()=>{File.AppendAllText(log,e.Data+Environment.NewLine);if(code==null&&(code=StartupDiagnostic.Parse(e.Data))!=null)ShowStatus();}));}
  /// <summary>
  /// True as soon as anything listens on the port, not only this launcher's server.
  /// </summary>
  internal static bool Accepts(){try{using(TcpClient c=new TcpClient()){c.Connect("localhost",Port);return true;}}catch(SocketException){return false;}}
  /// <summary>A code seen wins over ready; the clinic can be opened only while it is ready.</summary>
  void ShowStatus(){
    open.Enabled=ready&&code==null;lang.Text=arabic?"Français":"العربية";status.RightToLeft=arabic?RightToLeft.Yes:RightToLeft.No;
    // An ended server with no code still shows the diagnostic text, with a null code.
    status.Text=open.Enabled?(arabic?"العيادة جاهزة.":"La clinique est prête."):code!=null||ended?StartupDiagnostic.Message(code,Port,arabic):(arabic?"جارٍ تشغيل العيادة...":"Démarrage de la clinique...");
  }
  /// <summary>
  /// Only user closes are turned into hiding; other close reasons, and closes after Quitter, go
  /// through.
  /// </summary>
  protected override void OnFormClosing(FormClosingEventArgs e){if(e.CloseReason==CloseReason.UserClosing&&!quitting){e.Cancel=true;Hide();}base.OnFormClosing(e);}
  /// <summary>
  /// The tray icon is disposed so it does not linger, and a running server is killed so the port is
  /// released.
  /// </summary>
  protected override void OnFormClosed(FormClosedEventArgs e){quitting=true;poll.Stop();icon.Dispose();if(server!=null&&!server.HasExited)server.Kill();base.OnFormClosed(e);}
}
}
