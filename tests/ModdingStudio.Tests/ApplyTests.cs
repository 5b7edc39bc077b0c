/*
 * Tests UpdateCore.Apply and UpdateCore.Extract against a real package. The constructor publishes
 * a 0.44 studio through UpdateServer into a per-instance temp folder. It builds an old 0.43
 * install holding every other allowed file and prepares a job aimed at it. The tests check that
 * Apply swaps in the release files and backs up the old ones, and that a failed copy or a changed
 * executable leaves the old install untouched. They also check that Extract refuses packages that
 * do not match the release.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Web.Script.Serialization;
using Xunit;
namespace Dorlerio {
public class ApplyTests:IDisposable {
readonly string dir=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString("N"));readonly StudioRelease release;readonly UpdateJob job;
/// <summary>
/// Stepping i by 2 installs only the even-indexed allowed files, so the old install lacks the odd
/// ones. AssertOld relies on this pattern. oldHash must be taken after the install exists.
/// </summary>
public ApplyTests(){Environment.SetEnvironmentVariable("XDG_DATA_HOME",Path.Combine(dir,"data"));ServerTests.Studio(Path.Combine(dir,"release"),"0.44");UpdateServer.Publish(Path.Combine(dir,"release"),"0.44-Alpha",Path.Combine(dir,"downloads"),new[]{"Neu"});release=new JavaScriptSerializer().Deserialize<StudioRelease>(File.ReadAllText(Path.Combine(dir,"downloads","release.json")));for(int i=0;i<UpdateCore.Allowed.Length;i+=2)Old(i);job=new UpdateJob{root=Path.Combine(dir,"studio"),zip=Path.Combine(dir,"downloads","RENRENOR-Modding-Studio-0.44-Alpha.zip"),oldHash=UpdateCore.Hash(Path.Combine(dir,"studio","RENRENOR-Modding.exe")),release=release};}
void Old(int i){string f=Path.Combine(dir,"studio",UpdateCore.Allowed[i]);Directory.CreateDirectory(Path.GetDirectoryName(f));File.WriteAllText(f,"0.43 "+UpdateCore.Allowed[i]);}
/// <summary>
/// Odd-indexed files must be absent, so a rollback that leaves new files behind fails here.
/// </summary>
void AssertOld(string root){for(int i=0;i<UpdateCore.Allowed.Length;i++){string f=Path.Combine(root,UpdateCore.Allowed[i]);if(i%2==0)Assert.Equal("0.43 "+UpdateCore.Allowed[i],File.ReadAllText(f));else Assert.False(File.Exists(f));}}
public void Dispose(){Directory.Delete(dir,true);}
[Fact]public void ApplyReplacesAllFilesAndBacksUpTheOldOnes(){string backup=UpdateCore.Apply(job);foreach(string a in UpdateCore.Allowed)Assert.Equal(release.files[a],UpdateCore.Hash(Path.Combine(dir,"studio",a)));AssertOld(backup);}
/// <summary>
/// The callback throws on its third call. Apply must pass the IOException on and restore the studio
/// exactly.
/// </summary>
[Fact]public void ApplyRollsBackWhenACopyFails(){int n=0;Assert.Throws<IOException>(()=>UpdateCore.Apply(job,x=>{if(++n==3)throw new IOException("Testfehler");}));AssertOld(Path.Combine(dir,"studio"));}
/// <summary>
/// The appended "!" breaks the match with job.oldHash. Old(0) then rewrites the executable's 0.43
/// text, so AssertOld can confirm nothing else changed. This means Allowed[0] is
/// RENRENOR-Modding.exe.
/// </summary>
[Fact]public void ApplyRefusesAChangedStudio(){File.AppendAllText(Path.Combine(dir,"studio","RENRENOR-Modding.exe"),"!");Assert.Throws<IOException>(()=>UpdateCore.Apply(job));Old(0);AssertOld(Path.Combine(dir,"studio"));}
/// <summary>
/// sha256 and bytes are refreshed after the change, so only the altered content can make Extract
/// throw.
/// </summary>
void Refused(Action<ZipArchive> change){string zip=Path.Combine(dir,Guid.NewGuid().ToString("N")+".zip");File.Copy(job.zip,zip);using(ZipArchive z=ZipFile.Open(zip,ZipArchiveMode.Update))change(z);release.sha256=UpdateCore.Hash(zip);release.bytes=new FileInfo(zip).Length;Assert.Throws<IOException>(()=>UpdateCore.Extract(release,zip,Path.Combine(dir,"stage")));}
/// <summary>
/// The cases are an extra entry, START-HIER.txt moved out of the top folder, and changed external
/// attributes. The last case uses the untouched package with an all-zero hash.
/// </summary>
[Fact]public void ExtractRefusesForeignPackages(){Refused(z=>z.CreateEntry("RENRENOR-Modding-Studio/extra.txt"));Refused(z=>{z.GetEntry("RENRENOR-Modding-Studio/START-HIER.txt").Delete();z.CreateEntry("START-HIER.txt");});Refused(z=>z.GetEntry("RENRENOR-Modding-Studio/START-HIER.txt").ExternalAttributes=unchecked((int)0xA1FF0000));release.sha256=new string('0',64);Assert.Throws<IOException>(()=>UpdateCore.Extract(release,job.zip,Path.Combine(dir,"stage")));}
}}
