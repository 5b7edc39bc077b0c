/*
 * Checks the update server for a newer studio release and prints its version, date, notes and the
 * served compatibility JSON. If the release is newer, it downloads the package into a fresh
 * temporary folder and hands an update job to a separate updater process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Web.Script.Serialization;
namespace Dorlerio {
static class StudioUpdate {
/// <summary>
/// args[0] must name the studio folder, which holds RENRENOR-Updater.exe and RENRENOR-Modding.exe.
/// oldHash records the executable as it is now, so Apply can refuse a studio changed in between, as
/// ApplyRefusesAChangedStudio shows. The quotes keep a job path with spaces as one argument.
/// </summary>
static int Main(string[] args){string studio=Path.GetFullPath(args[0]);StudioRelease r=UpdateCore.Check();Console.WriteLine("Version "+r.version+" vom "+r.date);if(r.notes!=null)foreach(string note in r.notes)Console.WriteLine("- "+note);Console.WriteLine(UpdateCore.CompatibilityJson());if(!UpdateCore.Newer(r)){Console.WriteLine("Das Studio "+UpdateCore.Current+" ist aktuell.");return 0;}string dir=Path.Combine(Path.GetTempPath(),"RENRENOR-Update-"+Guid.NewGuid().ToString("N"));Directory.CreateDirectory(dir);string zip=Path.Combine(dir,"RENRENOR-Modding-Studio-"+r.version+".zip"),updater=Path.Combine(dir,"RENRENOR-Updater.exe"),file=Path.Combine(dir,"job.json");UpdateCore.Download(r,zip);File.Copy(Path.Combine(studio,"RENRENOR-Updater.exe"),updater);UpdateJob job=new UpdateJob{root=studio,zip=zip,oldHash=UpdateCore.Hash(Path.Combine(studio,"RENRENOR-Modding.exe")),pid=Process.GetCurrentProcess().Id,release=r};File.WriteAllText(file,new JavaScriptSerializer().Serialize(job));Process.Start(updater,"\""+file+"\"");Console.WriteLine("Updater gestartet: "+updater);return 0;}
}}
