/*
 * Tests the failure-code parsing and messages, the rendering of ModernButton and the launcher
 * window's behaviour end to end. The window tests steer the launcher through the APPDATA,
 * TORDAREL_SERVER and PATH environment variables, show a real form and pump its message loop with
 * Application.DoEvents while polling for a condition. Parallel runs are disabled because these
 * tests share process-wide environment variables and the fixed port 4780. The browser and
 * permission steps run a shell script and chmod, so they expect a Unix host.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly:CollectionBehavior(DisableTestParallelization=true)]
namespace TordaRel.Tests {
public class StartupDiagnosticTests{
  /// <summary>
  /// Each listed code must map to a message distinct from the fallback.
  /// </summary>
  static readonly string[] Codes={"EADDRINUSE","EXISTING_DATABASE_SECRET_MISSING","LEGACY_DATA_REQUIRES_VERIFIED_TRANSFER","ENOSPC","EACCES","EPERM","ENOENT","MODULE_NOT_FOUND","ERR_DLOPEN_FAILED","LAUNCHER_BACKUP_INVALID","LAUNCHER_BACKUP_SECRET_INVALID","DATABASE_BUSY","DATABASE_INVALID","DATABASE_ERROR","APPDATA_UNAVAILABLE","INVALID_PORT","LAUNCHER_REQUIRED"};
  [Fact] public void ParseGivesTheCodeNullOrTheFallback(){
    Assert.Equal("EADDRINUSE",StartupDiagnostic.Parse("LAUNCHER_START_FAILED EADDRINUSE"));
    // Sixty-four characters is the longest code accepted; the sixty-five-character case further
    // down falls back.
    Assert.Equal(new string('A',64),StartupDiagnostic.Parse("LAUNCHER_START_FAILED "+new string('A',64)));
    // Lines without the prefix, and the bare prefix with no space, are not diagnostics at all.
    foreach(string l in new[]{null,"Clinic server listening","LAUNCHER_START_FAILED"})Assert.Null(StartupDiagnostic.Parse(l));
    // After the prefix, an empty, overlong, lowercase, digit-bearing or carriage-return-ended code
    // yields STARTUP_FAILED rather than null.
    foreach(string c in new[]{"",new string('A',65),"EADDRINUSe","E1","EADDRINUSE\r"})Assert.Equal("STARTUP_FAILED",StartupDiagnostic.Parse("LAUNCHER_START_FAILED "+c));
  }
  [Fact] public void EveryCodeHasItsOwnTextInBothLanguages(){
    foreach(bool ar in new[]{false,true}){
      string fallback=StartupDiagnostic.Message("UNKNOWN",4321,ar);
      Assert.Equal(fallback,StartupDiagnostic.Message(null,4321,ar));Assert.Equal(fallback,StartupDiagnostic.Message("STARTUP_FAILED",4321,ar));
      // Only EADDRINUSE embeds the port, so 4321 appears in that message alone.
      foreach(string c in Codes){string m=StartupDiagnostic.Message(c,4321,ar);Assert.NotEqual(fallback,m);Assert.Equal(c=="EADDRINUSE",m.Contains("4321"));}
    }
    // The two-argument overload gives the French text.
    Assert.Equal(StartupDiagnostic.Message("ENOSPC",1),StartupDiagnostic.Message("ENOSPC",1,false));
  }
}
public class LauncherFormTests{
  const int Port=4780;
  /// <summary>
  /// Samples a pixel six in from the left edge at mid-height, inside the button's fill, after
  /// drawing it at a fixed 120 by 40.
  /// </summary>
  static Color Pixel(ModernButton b){b.Size=new Size(120,40);using(Bitmap bmp=new Bitmap(120,40)){b.DrawToBitmap(bmp,new Rectangle(0,0,120,40));return bmp.GetPixel(6,20);}}
  [Fact] public void PrimaryWinsOverDarkAndOnlyPrimaryLooksDisabled(){
    Func<bool,bool,bool,Color> look=(p,d,on)=>Pixel(new ModernButton{Primary=p,Dark=d,Enabled=on});
    // Primary ignores Dark whether enabled or not; only a primary button changes colour when
    // disabled, and primary differs from dark.
    Assert.Equal(look(true,false,true),look(true,true,true));Assert.Equal(look(true,false,false),look(true,true,false));
    Assert.NotEqual(look(true,false,true),look(true,false,false));Assert.NotEqual(look(true,false,true),look(false,true,true));
    Assert.Equal(look(false,true,true),look(false,true,false));Assert.Equal(look(false,false,true),look(false,false,false));
  }
  /// <summary>
  /// Climbs four directories from the test binaries to the stub server script.
  /// </summary>
  static string Stub=>Path.Combine(AppDomain.CurrentDomain.BaseDirectory,"../../../../stubs/server.js");
  /// <summary>
  /// Show triggers OnLoad, which reads both variables and starts the server.
  /// </summary>
  static LauncherForm Open(string appdata,string script){Environment.SetEnvironmentVariable("APPDATA",appdata);Environment.SetEnvironmentVariable("TORDAREL_SERVER",script);LauncherForm f=new LauncherForm();f.Show();return f;}
  static Label Status(Form f)=>(Label)f.Controls[0].Controls[1];
  /// <summary>
  /// Follows the AddRange order in the card: index 0 is the open button, 1 the language toggle, 2
  /// Quitter.
  /// </summary>
  static ModernButton Button(Form f,int i)=>(ModernButton)f.Controls[0].Controls[2+i];
  /// <summary>
  /// Pumping messages lets BeginInvoke callbacks and timer ticks run; after the deadline the
  /// condition is checked once more.
  /// </summary>
  static bool Until(Func<bool> done,int ms=10000){for(DateTime end=DateTime.Now.AddMilliseconds(ms);DateTime.Now<end;Thread.Sleep(20)){Application.DoEvents();if(done())return true;}return done();}
  static string Temp(){string d=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString("N"));Directory.CreateDirectory(d);return d;}
  [Fact] public void ClosedByTheUserTheWindowHidesAndTheLauncherGoesOn(){
    // An empty APPDATA keeps any server from starting, so only the close behaviour is exercised.
    LauncherForm f=Open("",null);f.Close();Application.DoEvents();
    Assert.False(f.Visible);Assert.False(f.IsDisposed);f.Show();Button(f,2).PerformClick();Assert.True(f.IsDisposed);
  }
  [Fact] public void TheClinicGetsReadyOpensInTheBrowserAndQuitEndsTheServer(){
    string data=Temp(),browser=Path.Combine(data,"xdg-open"),path=Environment.GetEnvironmentVariable("PATH");
    // A fake xdg-open writes its arguments to a file, and putting its directory first on PATH
    // makes the launcher run it.
    File.WriteAllText(browser,"#!/bin/sh\necho \"$@\" > \""+browser+".log\"\n");System.Diagnostics.Process.Start("chmod","+x "+browser).WaitForExit();
    LauncherForm f=Open(data,Stub);
    Assert.True(Until(()=>Button(f,0).Enabled));Assert.Equal("La clinique est prête.",Status(f).Text);
    Assert.Contains("listening",File.ReadAllText(Path.Combine(data,"ElMivovikVELMERIX","launcher-startup.log")));
    Environment.SetEnvironmentVariable("PATH",data+":"+path);
    try{Button(f,0).PerformClick();Assert.True(Until(()=>File.Exists(browser+".log")&&File.ReadAllText(browser+".log")=="http://localhost:"+Port+"/\n"));}
    finally{Environment.SetEnvironmentVariable("PATH",path);}
    // Once Quitter kills the server, nothing accepts on the port.
    Button(f,2).PerformClick();Assert.True(Until(()=>!LauncherForm.Accepts()));
  }
  [Fact] public void WithThePortTakenTheGuidanceShowsInBothLanguages(){
    // Holding the port makes the stub report EADDRINUSE, while Accepts would see this listener;
    // the reported code must still keep the open button disabled.
    TcpListener other=new TcpListener(IPAddress.Loopback,Port);other.Start();
    try{
      string data=Temp();LauncherForm f=Open(data,Stub);
      Assert.True(Until(()=>Status(f).Text==StartupDiagnostic.Message("EADDRINUSE",Port)));
      Button(f,1).PerformClick();Assert.Equal(StartupDiagnostic.Message("EADDRINUSE",Port,true),Status(f).Text);
      Assert.False(Until(()=>Button(f,0).Enabled,1200));
      Assert.Contains("LAUNCHER_START_FAILED EADDRINUSE",File.ReadAllText(Path.Combine(data,"ElMivovikVELMERIX","launcher-startup.log")));
      Button(f,2).PerformClick();
    }finally{other.Stop();}
  }
  [Fact] public void WithoutNodeOrOnceTheServerEndsTheGuidanceShows(){
    // A script that only prints and exits reports no code, so the ended branch shows the fallback
    // message.
    string data=Temp(),script=Path.Combine(data,"ends.js"),path=Environment.GetEnvironmentVariable("PATH");File.WriteAllText(script,"console.log('bye')");
    LauncherForm f=Open(data,script);
    Assert.True(Until(()=>Status(f).Text==StartupDiagnostic.Message(null,Port)));Assert.False(Button(f,0).Enabled);Button(f,2).PerformClick();
    // With PATH holding only the temporary directory, node cannot be found and ENOENT is shown at
    // once during Show.
    Environment.SetEnvironmentVariable("PATH",data);
    try{f=Open(data,script);Assert.Equal(StartupDiagnostic.Message("ENOENT",Port),Status(f).Text);Button(f,2).PerformClick();}
    finally{Environment.SetEnvironmentVariable("PATH",path);}
  }
  [Fact] public void WithoutAppdataNoServerStarts(){
    LauncherForm f=Open("",Stub);
    // Nothing listens for the whole 1.5 seconds, showing no server was started.
    Assert.False(Until(LauncherForm.Accepts,1500));Assert.Equal(StartupDiagnostic.Message("APPDATA_UNAVAILABLE",Port),Status(f).Text);Assert.False(Button(f,0).Enabled);
    Button(f,2).PerformClick();
  }
}
}
