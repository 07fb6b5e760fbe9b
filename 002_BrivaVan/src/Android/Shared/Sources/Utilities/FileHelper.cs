/*
 * Joins the given file name onto the app's personal folder path; no file is created or checked.
 */
using System;
using System.IO;
using BrivaVan.Interfaces;

namespace Android.Shared.Sources.Utilities
{
    public class FileHelper : IFileHelper
    {
        public string GetLocalFilePath(string filename)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), filename);
        }
    }
}
