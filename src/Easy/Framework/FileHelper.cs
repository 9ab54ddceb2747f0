/*
 * Wraps System.IO for file names, path joining and directory work: listing, recursive collection,
 * creating, clearing, deleting and copying folders. The progress overload of CopyDirectory first
 * collects every file with GetAllFiles to get a total. It then runs the recursive copy overload
 * and turns each copied file into a fraction of that total.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Easy.Framework
{
    public static class FileHelper
    {
        public static long GetFileSize(string file)
        {
            // FileInfo.Length throws when the file does not exist.
            FileInfo fi = new FileInfo(file);
            return fi.Length;
        }

        public static string GetFileName(string file)
        {
            if (file == null)
                return null;

            // Backslashes become forward slashes first, so both "a\b.txt" and "a/b.txt" give
            // "b.txt". A slash at index 0 is not treated as a separator, so "/b.txt" comes back
            // unchanged.
            file = file.Replace("\\", "/");//考虑window平台

            var index = file.LastIndexOf("/");
            if (index > 0)
            {
                return file.Substring(index + 1, file.Length - index - 1);
            }
            else
            {
                return file;
            }
        }

        /// <summary>
        /// 和并路径
        /// </summary>
        /// <param name="path1"></param>
        /// <param name="path2"></param>
        /// <returns></returns>
        public static string Combine(string path1, string path2)
        {
            // When each part has at most one slash at the join, exactly one slash ends up between
            // them: "a" + "/b" and "a/" + "b" both give "a/b". Only one leading slash of path2 is
            // removed.
            if (!path1.EndsWith("/"))
                path1 += "/";
            if (path2.StartsWith("/"))
                path2 = path2.Substring(1);
            return path1 + path2;
        }

        /// <summary>
        /// 获取文件夹内所有文件夹
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string[] GetDirectories(string path)
        {
            return Directory.GetDirectories(path);
        }

        /// <summary>
        /// 获取文件夹内所有文件
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string[] GetFiles(string path)
        {
            return Directory.GetFiles(path);
        }

        /// <summary>
        /// 获取所有文件
        /// </summary>
        /// <param name="directory"></param>
        /// <param name="list"></param>
        public static void GetAllFiles(string directory, List<string> list)
        {
            // Depth first: files in subfolders are added before the folder's own files. The list
            // is appended to and never cleared, so it can gather several trees.
            var directories = GetDirectories(directory);
            foreach (var direc in directories)
            {
                GetAllFiles(direc, list);
            }
            list.AddRange(Directory.GetFiles(directory));
        }

        /// <summary>
        /// 文件不存在则创建文件夹
        /// </summary>
        /// <param name="directory"></param>
        public static void CreateDirectory(string directory, bool isDeletOldPath = false)
        {
            // An existing folder is kept as it is unless isDeletOldPath is set. In that case it is
            // removed with all its content and made again, empty.
            if (Directory.Exists(directory))
            {
                if (isDeletOldPath)
                {
                    //说明该文件已经存在 删除文件从新创建
                    Directory.Delete(directory, true);       
                    Directory.CreateDirectory(directory);
                }
            }
            else
            {
                Directory.CreateDirectory(directory);
            }
        }

        /// <summary>
        /// 清空文件夹
        /// </summary>
        /// <param name="directory"></param>
        public static void ClearDirectory(string directory)
        {
            // Subfolders are removed with their content first, then the files; the folder itself
            // stays.
            var files2 = Directory.GetDirectories(directory);
            for (int j = 0; j < files2.Length; j++)
            {
                Directory.Delete(files2[j], true);
            }
            var files3 = Directory.GetFiles(directory);
            for (int j = 0; j < files3.Length; j++)
            {
                File.Delete(files3[j]);
            }
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="directory"></param>
        public static void DeleteDirectory(string directory)
        {
            // A missing folder is a no-op rather than an error.
            if (Directory.Exists(directory))
            {
                Directory.Delete(directory,true);
            }
        }
        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destinationPath"></param>
        public static void CopyDirectory(string sourcePath, string destinationPath,Action<string,float> callback)
        {
            // Progress is final over the number of files in sourcePath, subfolders included: 2 of
            // 4 gives 0.5.
            var files = new List<string>();
            GetAllFiles(sourcePath, files);
            var final = 0;
            // With no files in the source, the callback is never reached, so the zero count is
            // never used as a divisor.
            CopyDirectory(sourcePath, destinationPath, (file) =>
            {
                final += 1;
                callback?.Invoke(file, final * 1f / files.Count);
            });

        }
        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destinationPath"></param>
        public static void CopyDirectory(string sourcePath, string destinationPath, Action<string> callback)
        {
            DirectoryInfo info = new DirectoryInfo(sourcePath);
            // The destination is created if missing. Existing files of the same name are
            // overwritten (the true in File.Copy), and other files there are left alone.
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }
            foreach (FileSystemInfo fsi in info.GetFileSystemInfos())
            {
                string destName = Path.Combine(destinationPath, fsi.Name);
                if (fsi is FileInfo)          //如果是文件，复制文件
                {
                    File.Copy(fsi.FullName, destName,true);
                    // The callback receives the destination path of each file after it is copied.
                    callback?.Invoke(destName);
                }
                else                         //如果是文件夹，新建文件夹，递归
                {
                    if (!Directory.Exists(destName))
                    {
                        Directory.CreateDirectory(destName);
                    }
                    // Subfolders recurse with the same callback, so the progress overload counts
                    // files at every depth.
                    CopyDirectory(fsi.FullName, destName, callback);
                }
            }
        }
    }
}
