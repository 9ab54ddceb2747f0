/*
 * Packs files into zip archives and unpacks them with SharpZipLib. UnzipTo runs UnzipToEx as a
 * coroutine that extracts one buffer per frame and reports progress, while UnZipFile, UnZipFolder,
 * CompressFile and CreateZipFile run synchronously. The extractors flatten archives: only each
 * entry's file name is kept, so every file lands directly in the target folder. Same-named files
 * from different folders overwrite one another, and the later one wins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace Easy.Framework
{
    /// <summary>
    /// 压缩帮助类
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// 解压ZIP文件
        /// </summary>
        /// <param name="fromPath">需要解压的文件</param>
        /// <param name="toPath">解压之后的文件夹</param>
        public static void UnzipTo(string fromPath, string toPath, int unzipSize, Action<float> progressAction, Action completeAction)
        {
            // Returns at once because the work runs as a coroutine through CoroutineManager.
            // completeAction is the only signal that extraction has finished.
            MonoSingleton<CoroutineManager>.Instance.StartCoroutineEx(UnzipToEx(fromPath, toPath, unzipSize, progressAction, completeAction));
        }

        public static IEnumerator UnzipToEx(string fromPath, string toPath, int unzipSize, Action<float> progressAction, Action completeAction)
        {
            // Defers all work by one frame, so no callback fires inside the UnzipTo call.
            yield return null;
            long allS = 0;
            // The first pass only totals each entry's Length, which gives the denominator for
            // progress.
            using (ZipInputStream TempS = new ZipInputStream(File.OpenRead(fromPath)))
            {
                ZipEntry TheTempEntry = null;
                while ((TheTempEntry = TempS.GetNextEntry()) != null)
                {
                    allS += TempS.Length;
                }
            }
            float progress = 0;

            using (ZipInputStream s = new ZipInputStream(File.OpenRead(fromPath)))
            {
                long allSize = 0;
                ZipEntry theEntry;
                // Directory entries have an empty file name and are skipped. The target folder
                // must already exist, because File.Create does not create it.
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string fileName = Path.GetFileName(theEntry.Name);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string toFilePath = toPath + "/" + fileName;
                        if (File.Exists(toFilePath))
                            File.Delete(toFilePath);

                        using (FileStream streamWriter = File.Create(toFilePath))
                        {
                            // unzipSize bytes are read and written per frame. For example, with
                            // unzipSize 1024 a 5000-byte entry takes five reads (four of 1024 and
                            // one of 904) and five frames, and then a read of 0 ends the loop.
                            int size = unzipSize;
                            byte[] data = new byte[unzipSize];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                                allSize += size;
                                // allSize runs across all entries, so progress covers the whole
                                // archive instead of restarting for each file.
                                progress = (float)allSize/allS;
                                if(progressAction!= null) progressAction(progress);
                                yield return null;
                            }
                        }
                    }
                }
            }
            // One more frame passes before completeAction runs.
            yield return null;
            if(completeAction!= null)
                completeAction();
        }

        /// <summary>
        /// 压缩单个文件
        /// </summary>
        /// <param name="formPath">需要压缩的目标文件</param>
        /// <param name="toPath">压缩之后的文件名</param>
        public static void CompressFile(string formPath, string toPath)
        {
            // Produces an archive with a single entry, named after the source file's bare name and
            // carrying its last-write time and size.
            FileInfo fi = new FileInfo(formPath);
            string fileName = Path.GetFileName(formPath);
            string name = ZipEntry.CleanName(fileName);
            ZipEntry entry = new ZipEntry(name);
            entry.DateTime = fi.LastWriteTime;
            entry.Size = fi.Length;
            // Both streams are also disposed when an exception leaves this method.
            using FileStream fw = File.Create(toPath);
            using ZipOutputStream zipStream = new ZipOutputStream(fw);
            zipStream.PutNextEntry(entry);
            byte[] buff = new byte[4096];
            using (FileStream streamReader = File.OpenRead(formPath))
            {
                int sourceBytes;
                // The last pass writes 0 bytes after Read returns 0, which adds nothing to the
                // entry.
                do
                {
                    sourceBytes = streamReader.Read(buff, 0, buff.Length);
                    zipStream.Write(buff, 0, sourceBytes);
                } while (sourceBytes > 0);
            }
            zipStream.CloseEntry();
            // Finish writes the archive's central directory, without which the zip cannot be read.
            zipStream.Finish();
            zipStream.Close();
        }

        /// <summary>
        /// 创建压缩文件
        /// </summary>
        /// <param name="zipName">压缩包名称</param>
        /// <param name="folderName">需要压缩的文件夹</param>
        public static void CreateZipFile(string zipName, string folderName, List<string> containNames, Action<string> progressAction = null)
        {
            // zipName is overwritten. Entries keep their folder structure relative to folderName.
            // Both streams are also disposed when an exception leaves this method.
            using FileStream fi = File.Create(zipName);
            using ZipOutputStream zipStream = new ZipOutputStream(fi);
            // Compression level 5 on SharpZipLib's 0–9 scale.
            zipStream.SetLevel(5);
            // Entry names are file paths with the first folderName.Length characters cut off. For
            // example, folderName "C:/out" and file "C:/out/sub/a.bundle" give "/sub/a.bundle",
            // which CleanName turns into "sub/a.bundle".
            int folderOffset = folderName.Length;
            CompressFolder(folderName, zipStream, folderOffset, containNames, progressAction);
            zipStream.IsStreamOwner = true;
            zipStream.Close();
            fi.Close();
        }
        /// <summary>
        /// Adds the matching files in path, then recurses into each subfolder with the same offset,
        /// so the whole tree below folderName is walked.
        /// </summary>
        private static void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset, List<string> containNames, Action<string> progressAction)
        {
            string[] files = Directory.GetFiles(path);
            foreach (var filename in files)
            {
                string thisName = Path.GetFileName(filename);
                // A file is kept only if its bare name is in containNames (an exact,
                // case-sensitive match) and it does not end in .meta or .manifest. An empty
                // containNames walks every folder but adds nothing.
                if (filename.EndsWith(".meta") || filename.EndsWith(".manifest")|| !containNames.Contains(thisName))
                {
                    continue;
                }
                FileInfo fi = new FileInfo(filename);
                string entryName = filename.Substring(folderOffset);
                entryName = ZipEntry.CleanName(entryName);
                ZipEntry newEntry = new ZipEntry(entryName);
                newEntry.DateTime = fi.LastWriteTime;
                newEntry.Size = fi.Length;

                zipStream.PutNextEntry(newEntry);
                byte[] buffer = new byte[4096];
                using (FileStream streamReader = File.OpenRead(filename))
                {
                    StreamUtils.Copy(streamReader, zipStream, buffer);
                }
                zipStream.CloseEntry();

                // Reports each added file's name after its entry has been fully written.
                if (progressAction != null) progressAction(thisName);
            }
            string[] folders = Directory.GetDirectories(path);
            foreach (var folder in folders)
                CompressFolder(folder, zipStream, folderOffset, containNames, progressAction);
        }

        /// <summary>
        /// Skips files whose path contains .meta after the first character and extracts every other
        /// file as a zip into toPath. Each subfolder is mirrored under toPath, created if missing,
        /// and processed recursively.
        /// </summary>
        public static void UnZipFolder(string formPath, string toPath)
        {
            string[] files = Directory.GetFiles(formPath);
            for (var i = 0; i < files.Length; i++)
            {
                string path = files[i].Replace("\\", "/");
                if (files[i].IndexOf(".meta") > 0)
                {
                    continue;
                }
                UnZipFile(path, toPath);
            }
            string[] folders = Directory.GetDirectories(formPath);
            for (var i = 0; i < folders.Length; i++)
            {
                string path = folders[i].Replace("\\", "/");

                string dir = toPath + "/" + Path.GetFileName(path);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                UnZipFolder(path, dir);
            }
        }

        /// <summary>
        /// Synchronous, flattening counterpart of UnzipToEx, with a fixed 20480-byte buffer and no
        /// progress reports. The toPath folder must already exist.
        /// </summary>
        public static void UnZipFile(string formPath, string toPath)
        {
            using (ZipInputStream s = new ZipInputStream(File.OpenRead(formPath)))
            {
                ZipEntry theEntry;
                while ((theEntry = s.GetNextEntry()) != null)
                {
                    string fileName = Path.GetFileName(theEntry.Name);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        string toFilePath = toPath + "/" + fileName;
                        // An existing file of the same name is replaced.
                        if (File.Exists(toFilePath))
                            File.Delete(toFilePath);

                        using (FileStream streamWriter = File.Create(toFilePath))
                        {
                            int size = 2048 * 10;
                            byte[] data = new byte[2048 * 10];
                            while (true)
                            {
                                size = s.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
