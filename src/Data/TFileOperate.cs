/*
 * Static wrappers over isolated storage for creating, deleting, copying and moving files and
 * folders. Each call opens the store itself, so no state is shared between calls.
 */
using System.IO.IsolatedStorage;
using System.IO;

namespace ContacterBook.Data
{
	public class TFileOperate
	{
		public TFileOperate() 
		{
		}
		public static void newFolder(string folderPath)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (!myIsolatedStorage.DirectoryExists(folderPath))
				{
					myIsolatedStorage.CreateDirectory(folderPath);
				}
			}
		}
		/// <summary>
		/// Any existing file is deleted first, so the new content fully replaces it.
		/// </summary>
		public static void newFile(string filePathAndName, string fileContent)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (myIsolatedStorage.FileExists(filePathAndName))
				{
					myIsolatedStorage.DeleteFile(filePathAndName);
				}
				using (StreamWriter sw = new StreamWriter(new IsolatedStorageFileStream(filePathAndName, FileMode.OpenOrCreate, myIsolatedStorage)))
				{
					sw.Write(fileContent);
					sw.Close();
					sw.Dispose();
				}
			}
		}
		/// <summary>
		/// Does nothing when the file is absent.
		/// </summary>
		public static void delFile(string filePathAndName)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (myIsolatedStorage.FileExists(filePathAndName))
				{
					myIsolatedStorage.DeleteFile(filePathAndName);
				}
			}
		}
		public static void delFolder(string folderPath)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (myIsolatedStorage.DirectoryExists(folderPath))
				{
					myIsolatedStorage.DeleteDirectory(folderPath);
				}
			}
		}
		/// <summary>
		/// Removes the folder's files, recurses into each subfolder, then deletes the emptied
		/// folder itself; an absent path does nothing.
		/// </summary>
		public static void delAllFile(string path)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (myIsolatedStorage.DirectoryExists(path))
				{
					foreach (string f in myIsolatedStorage.GetFileNames(path + "/*"))
					{
						myIsolatedStorage.DeleteFile(path + "/" + f);
					}
					foreach (string d in myIsolatedStorage.GetDirectoryNames(path + "/*"))
					{
						delAllFile(path + "/" + d);
					}
				}
			}
			delFolder(path);
		}
		/// <summary>
		/// Overwrites newPath; does nothing when oldPath is absent from isolated storage.
		/// </summary>
		public static void copyFile(string oldPath, string newPath)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				if (myIsolatedStorage.FileExists(oldPath))
				{
					myIsolatedStorage.CopyFile(oldPath, newPath, true);
				}
			}
		}
        /// <summary>
        /// Reads the stream from its current position into one buffer sized by stream.Length, so
        /// the stream must report a length; newPath is created or truncated.
        /// </summary>
        public static void copyFile(Stream stream, string newPath)
        {
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(newPath, FileMode.Create, myIsolatedStorage))
                {
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    fileStream.Write(buffer, 0, buffer.Length);
                }
            }
        }
		/// <summary>
		/// Creates the target folder, copies its files, then recurses into each subfolder.
		/// </summary>
		public static void copyFolder(string oldPath, string newPath)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				myIsolatedStorage.CreateDirectory(newPath);
				string[] file = myIsolatedStorage.GetFileNames(oldPath + "/*");
				foreach (string f in file)
				{
					copyFile(oldPath + "/" + f, newPath + "/" + f);
				}
				string[] folder = myIsolatedStorage.GetDirectoryNames(oldPath + "/*");
				foreach (string d in folder) 
				{ 
					copyFolder(oldPath+"/"+d, newPath+"/"+d); 
				}
			}
		}
		/// <summary>
		/// No existence checks are made; exceptions from the storage call reach the caller.
		/// </summary>
		public static void moveFile(string oldPath, string newPath)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				myIsolatedStorage.MoveFile(oldPath, newPath);
			}
		}
		public static void moveFolder(string oldPath, string newPath)
		{
			using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
			{
				myIsolatedStorage.MoveDirectory(oldPath, newPath);
			}
		}
	}
}
