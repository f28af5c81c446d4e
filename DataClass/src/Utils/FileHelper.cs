/*
 * Reads a whole text file with the process's default encoding (Encoding.Default), and turns any
 * read failure into an empty string.
 */
using HtmlAgilityPack;
using System;
using System.IO;
using System.Text;

namespace DataClass.Utils
{
    public class FileHelper
    {
        //默认编码
        private static Encoding DefaultEncoding = Encoding.Default;

        public static string ReadFile(string realPath)
        {
            try
            {
                return File.ReadAllText(realPath, DefaultEncoding);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
