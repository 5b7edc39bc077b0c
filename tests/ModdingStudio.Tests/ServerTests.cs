/*
 * Runs UpdateServer on a free loopback port over a freshly published 0.44-Alpha studio plus a
 * compatibility.json. It points UpdateCore at the server through RENRENOR_UPDATE_ORIGIN, so Check,
 * CompatibilityJson and Download are tested over real HTTP.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;
namespace Dorlerio {
public class ServerTests:IDisposable {
/// <summary>
/// Writes every allowed file as "tag name". Files of different versions therefore differ in hash.
/// ApplyTests reuses this.
/// </summary>
internal static void Studio(string dir,string tag){foreach(string a in UpdateCore.Allowed){string f=Path.Combine(dir,a);Directory.CreateDirectory(Path.GetDirectoryName(f));File.WriteAllText(f,tag+" "+a);}}
readonly string dir=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString("N"));readonly HttpListener server;
/// <summary>
/// Binding to port 0 lets the system pick a free port, which is read and released before
/// HttpListener takes it. The prefix ends in /downloads/, which the server strips from each request
/// path.
/// </summary>
public ServerTests(){Studio(Path.Combine(dir,"studio"),"0.44");UpdateServer.Publish(Path.Combine(dir,"studio"),"0.44-Alpha",Path.Combine(dir,"downloads"),new[]{"Neue Vorlagen","Schnellerer Start"});File.WriteAllText(Path.Combine(dir,"downloads","compatibility.json"),"{\"game\":\"1.1\"}");TcpListener t=new TcpListener(IPAddress.Loopback,0);t.Start();string prefix="http://localhost:"+((IPEndPoint)t.LocalEndpoint).Port+"/downloads/";t.Stop();server=UpdateServer.Start(Path.Combine(dir,"downloads"),prefix);Environment.SetEnvironmentVariable("RENRENOR_UPDATE_ORIGIN",prefix);}
/// <summary>
/// Clearing the variable keeps later tests from reaching the closed server.
/// </summary>
public void Dispose(){server.Close();Environment.SetEnvironmentVariable("RENRENOR_UPDATE_ORIGIN",null);Directory.Delete(dir,true);}
[Fact]public void CheckReturnsThePublishedRelease(){StudioRelease r=UpdateCore.Check();Assert.Equal("0.44-Alpha",r.version);Assert.Equal(new[]{"Neue Vorlagen","Schnellerer Start"},r.notes);foreach(string a in UpdateCore.Allowed)Assert.Equal(UpdateCore.Hash(Path.Combine(dir,"studio",a)),r.files[a]);Assert.True(UpdateCore.Newer(r));}
[Fact]public void CompatibilityJsonReturnsTheServedFile(){Assert.Equal("{\"game\":\"1.1\"}",UpdateCore.CompatibilityJson());}
/// <summary>
/// The second download expects an all-zero hash and must throw. It writes to a separate file.
/// </summary>
[Fact]public void DownloadWritesThePackageAndRefusesAWrongHash(){StudioRelease r=UpdateCore.Check();string zip=Path.Combine(dir,"a.zip");UpdateCore.Download(r,zip);Assert.Equal(r.sha256,UpdateCore.Hash(zip));r.sha256=new string('0',64);Assert.Throws<IOException>(()=>UpdateCore.Download(r,Path.Combine(dir,"b.zip")));}
}}
