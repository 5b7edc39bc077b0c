/*
 * Tests the checks of UpdateCore that need no server or package: Validate on an in-memory release,
 * the version comparison in Newer, and SafePath on a temp folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;
namespace Dorlerio {
public class RuleTests {
/// <summary>
/// Builds a release that Validate accepts. It lists every allowed file with a 64-character hash and
/// a version with the -Alpha suffix.
/// </summary>
static StudioRelease Release(){Dictionary<string,string> files=new Dictionary<string,string>();foreach(string a in UpdateCore.Allowed)files[a]=new string('a',64);return new StudioRelease{version="0.44-Alpha",sha256=new string('b',64),date="2026-12-11",bytes=5000,files=files,notes=new[]{"Neu"}};}
/// <summary>
/// Each broken case starts from a fresh Release and changes one field. The changes are a version
/// without the suffix, sizes 999 and 30000001 (5000 passes), a control character in a note, and
/// START-HIER.txt swapped for an unknown name.
/// </summary>
[Fact]public void ValidatePassesAWellFormedReleaseAndRefusesBrokenOnes(){UpdateCore.Validate(Release());StudioRelease r=Release();r.version="0.44";Assert.Throws<IOException>(()=>UpdateCore.Validate(r));r=Release();r.bytes=999;Assert.Throws<IOException>(()=>UpdateCore.Validate(r));r=Release();r.bytes=30000001;Assert.Throws<IOException>(()=>UpdateCore.Validate(r));r=Release();r.notes=new[]{"Neu\u0007"};Assert.Throws<IOException>(()=>UpdateCore.Validate(r));r=Release();r.files.Remove("START-HIER.txt");r.files["extra.txt"]=new string('a',64);Assert.Throws<IOException>(()=>UpdateCore.Validate(r));}
[Fact]public void NewerHoldsOnlyAboveTheCurrentVersion(){StudioRelease r=Release();Assert.True(UpdateCore.Newer(r));r.version="0.43-Alpha";Assert.False(UpdateCore.Newer(r));}
/// <summary>
/// ln must exist on the system. The link "assets" points into root, yet SafePath must refuse it, so
/// the rule covers links that stay inside root too.
/// </summary>
[Fact]public void SafePathRefusesLeavingTheRootAndSymbolicLinks(){string root=Path.Combine(Path.GetTempPath(),Guid.NewGuid().ToString("N"));Directory.CreateDirectory(Path.Combine(root,"real"));UpdateCore.SafePath(root,"real/a.txt");Assert.Throws<IOException>(()=>UpdateCore.SafePath(root,"../a.txt"));Process.Start("ln","-s "+Path.Combine(root,"real")+" "+Path.Combine(root,"assets")).WaitForExit();Assert.Throws<IOException>(()=>UpdateCore.SafePath(root,"assets/RENRENOR.png"));Directory.Delete(root,true);}
}}
