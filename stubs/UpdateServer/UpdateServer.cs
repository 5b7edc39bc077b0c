// Stands in for the update server studio-updates.example: publishes a studio folder as release.json and zip and serves the downloads folder over HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using System.Web.Script.Serialization;
namespace Dorlerio {
public static class UpdateServer {
static string Hash(string f){using(SHA256 h=SHA256.Create())using(FileStream s=File.OpenRead(f))return BitConverter.ToString(h.ComputeHash(s)).Replace("-","").ToLowerInvariant();}
public static void Publish(string studio,string version,string downloads,string[] notes){Directory.CreateDirectory(downloads);string zip=Path.Combine(downloads,"RENRENOR-Modding-Studio-"+version+".zip");string root=Path.GetFullPath(studio).TrimEnd(Path.DirectorySeparatorChar)+Path.DirectorySeparatorChar;Dictionary<string,string> files=new Dictionary<string,string>();File.Delete(zip);using(ZipArchive a=ZipFile.Open(zip,ZipArchiveMode.Create))foreach(string f in Directory.GetFiles(root,"*",SearchOption.AllDirectories)){string rel=f.Substring(root.Length).Replace(Path.DirectorySeparatorChar,'/');a.CreateEntryFromFile(f,"RENRENOR-Modding-Studio/"+rel);files[rel]=Hash(f);}File.WriteAllText(Path.Combine(downloads,"release.json"),new JavaScriptSerializer().Serialize(new{version=version,sha256=Hash(zip),date=DateTime.UtcNow.ToString("yyyy-MM-dd"),bytes=new FileInfo(zip).Length,files=files,notes=notes}));}
public static HttpListener Start(string downloads,string prefix){HttpListener l=new HttpListener();l.Prefixes.Add(prefix);l.Start();string path=new Uri(prefix).AbsolutePath;new Thread(()=>{while(l.IsListening){try{HttpListenerContext c=l.GetContext();string name=Uri.UnescapeDataString(c.Request.Url.AbsolutePath.Substring(path.Length)),file=Path.Combine(downloads,name);if(name.Length>0&&Path.GetFileName(name)==name&&File.Exists(file)){byte[] b=File.ReadAllBytes(file);c.Response.ContentLength64=b.Length;c.Response.OutputStream.Write(b,0,b.Length);}else c.Response.StatusCode=404;c.Response.Close();}catch(Exception){}}}){IsBackground=true}.Start();return l;}
static int Main(string[] args){if(args.Length<4){Console.Error.WriteLine("Aufruf: UpdateServer.exe <Studio-Ordner> <Version> <Download-Ordner> <Präfix> [Hinweis …]");return 1;}string[] notes=new string[args.Length-4];Array.Copy(args,4,notes,0,notes.Length);Publish(args[0],args[1],args[2],notes);Start(args[2],args[3]);Console.WriteLine("Update-Server bedient "+Path.GetFullPath(args[2])+" unter "+args[3]+" (beenden mit Strg+C).");Thread.Sleep(Timeout.Infinite);return 0;}
}}
