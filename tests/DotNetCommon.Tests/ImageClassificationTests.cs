/*
 * Checks EngineHelper's predicates that classify an image by its path and a disc by its engine
 * DiskType. The path predicates are gathered into one table so each case lists every kind that
 * answers true. The disc predicates belong to an interop type other assemblies cannot name, so
 * they are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DotNetCommon.Utils;
using Xunit;

namespace DotNetCommon.Tests
{
    public class ImageClassificationTests
    {
        /// <summary>
        /// The expected strings list the matching keys in the order entered here, which is the
        /// order in which the test below enumerates this dictionary.
        /// </summary>
        private static readonly Dictionary<string, Func<string, bool>> ImageKinds = new Dictionary<string, Func<string, bool>>
        {
            ["VHD"] = EngineHelper.IsVHD, ["VMDK"] = EngineHelper.IsVMDK, ["VDI"] = EngineHelper.IsVDI,
            ["TrueCrypt"] = EngineHelper.IsTrueCrypt, ["HDD"] = EngineHelper.IsHDD, ["Archive"] = EngineHelper.IsArchive,
            ["ZIP"] = EngineHelper.IsZIP, ["RAR"] = EngineHelper.IsRAR, ["7Z"] = EngineHelper.Is7Z, ["WIM"] = EngineHelper.IsWIM,
            ["ISCSI"] = EngineHelper.IsISCSI, ["Unsupported"] = EngineHelper.IsEngineUnsupported
        };

        /// <summary>
        /// One path can match several kinds: a VHD is also an HDD and a zip is also an Archive. The
        /// extension is matched without regard to case, and "disc.iso" or a name with no extension
        /// matches none.
        /// </summary>
        [Theory]
        [InlineData("disk.VHD", "VHD HDD")]
        [InlineData("box.hc", "TrueCrypt HDD")]
        [InlineData("disk.vmdk", "VMDK HDD")]
        [InlineData("set.z01", "Archive")]
        [InlineData("set.7z.001", "Archive 7Z")]
        [InlineData("set.zip", "Archive ZIP")]
        [InlineData("set.rar", "Archive RAR")]
        [InlineData("boot.wim", "Archive WIM")]
        [InlineData("target.iscsi", "ISCSI")]
        [InlineData("old.daa", "Unsupported")]
        [InlineData("disc.iso", "")]
        [InlineData("noextension", "")]
        public void ImageKindFollowsTheExtension(string path, string kinds)
        {
            // Joins the names of all predicates that return true, with spaces; no match gives an
            // empty string.
            Assert.Equal(kinds, string.Join(" ", ImageKinds.Where(k => k.Value(path)).Select(k => k.Key)));
        }

        [Theory]
        [InlineData("dtCDRW", "CD RW")]
        [InlineData("dtDDCDROM", "CD")]
        [InlineData("dtBDRE", "RW")]
        [InlineData("dtDVDPLUSR_DL", "R")]
        [InlineData("dtDVDROM", "")]
        public void DiscKindFollowsTheDiskType(string diskType, string kinds)
        {
            // DiskType is an embedded interop type of DotNetCommon, so it is named through reflection.
            var value = Enum.Parse(typeof(EngineHelper).Assembly.GetType("EngineLib.DiskType"), diskType);
            // CD maps to IsCDDisc, and RW and R map to IsRWDisc and IsRDisc.
            var found = new[] { "CD", "RW", "R" }.Where(k => Is(k == "CD" ? "IsCDDisc" : "Is" + k + "Disc", value)).ToList();

            Assert.Equal(kinds, string.Join(" ", found));
            // A disc counts as writable exactly when it is RW or R: dtBDRE and dtDVDPLUSR_DL are
            // writable, while dtDDCDROM and dtDVDROM are not.
            Assert.Equal(found.Contains("RW") || found.Contains("R"), Is("IsWritableDisc", value));
        }

        /// <summary>
        /// Looks up a public static method of EngineHelper by name and invokes it with no instance
        /// and the boxed DiskType.
        /// </summary>
        private static bool Is(string method, object diskType) =>
            (bool)typeof(EngineHelper).GetMethod(method).Invoke(null, new[] { diskType });
    }
}
