/*
 * Static helpers for locating, hashing, reading and writing asset bundle files and manifests. The
 * path helpers pick a root, using streamingAssetsPath when none is given, and append a file name.
 * They return an empty string when a local file is missing, while http paths skip that check. The
 * Log methods write to the console, and the MD5 and SHA1 digests come back as lowercase hex from
 * ByteArrayToHexString.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;


using UnityEngine;


namespace Cymetec.GDK {
	
	public class AssetBundleHelper{
		
		#region public
		public AssetBundleHelper(){
		}

		/// <summary>
		/// This is the 80-dash line that LogSeperator prints.
		/// </summary>
		private static string seperator = string.Empty.PadRight(80, '-');
		
		
		public static void Log( string message){
			Console.WriteLine( message);			
		}
		public static void LogWarning(string message){
			Console.WriteLine( ">>> WARNING: " + message);
		}
		public static void LogError(string message){
			Console.WriteLine( ">>> ERROR: " + message);
		}
		public static void LogSeperator(){
			Log( seperator);
		}
		/// <summary>
		/// For example, gameId "demo", platform Android and no root give
		/// streamingAssetsPath/demo_manifest_Android.json. A null platform passes the None check
		/// and yields "demo_manifest_.json".
		/// </summary>
		public static string GetAssetManifestPath(string gameId, BundlePlatform? platform, string assetRoot){
			// filename format
			// <gameId>_manifest_<platform>.json
			
			if (platform == BundlePlatform.None) {
				Logger.LogError("MobilePlatform can not be None", Logger.Channel.ASSET_LOADING);
				return string.Empty;
			}		
			string fileName = string.Empty;

			if (assetRoot == null || assetRoot.Equals(string.Empty)) {
				fileName = Application.streamingAssetsPath;
			}
			else {
				fileName = assetRoot;
			}
			
			fileName = Path.Combine(fileName, gameId + "_manifest_" + platform.ToString() + ".json");
			// Remote paths are returned unchecked, and local paths are returned only if the file
			// exists.
			if( !File.Exists( fileName)
				&& !fileName.StartsWith( "http")){
				Logger.LogError("Game Manifest file " + fileName + " not found!!!", Logger.Channel.ASSET_LOADING);
				return string.Empty;			
			}
			
			return fileName;
		}
		
		public static string GetAssetManifestPath(string gameId, BundlePlatform? platform){
			return GetAssetManifestPath( gameId, platform, null);
		}
		 
		
		public static void CreateDir( string dir){
			if (!Directory.Exists( dir)){
				// Create the directory it does not exist
				AssetBundleHelper.Log(  "Output dir does not exist; creating " + dir);
				Directory.CreateDirectory( dir);
			}
		}
		
		
		public static string GetBundlePath(AssetManifest_Bundle bundleData, string assetRoot){
			return GetBundlePath(bundleData, assetRoot, true);
		}
		
		public static string GetBundlePath(AssetManifest_Bundle bundleData, string assetRoot, bool prefixWithFile){
			string path = string.Empty;
			
			if (assetRoot == null || assetRoot.Equals(string.Empty)) {
				path = Application.streamingAssetsPath;
			}
			else {
				path = assetRoot;
			}
			
			path = Path.Combine(path, bundleData.bundleName);
			
			
			if( !File.Exists( path)
				&& !path.StartsWith( "http")){
				Logger.LogError("Bundle not found :" + path, Logger.Channel.ASSET_LOADING);
				return string.Empty;
			}

			if (prefixWithFile && !path.StartsWith("http")) {
				return "file://" + path;
			}
			return path;
		}
		
		public static string ReadFileToString(string path) {
			
			try {
				StreamReader sr = new StreamReader(path);
				string contents = sr.ReadToEnd();
				sr.Close();
				return contents;
			}
			catch (Exception e) {
				Logger.LogError("Error reading file: " + path + ": " + e.Message, Logger.Channel.ASSET_LOADING);
				return null;
			}
		}
		
		public static bool WriteFile( string path, string contents){
			
			FileInfo fi = new FileInfo(path);
			// The parent folder is created first so that CreateText can open the file.
			AssetBundleHelper.CreateDir(fi.Directory.ToString());
			
			// An exception from CreateText is outside the try and reaches the caller, while errors
			// during the write make the method return false.
			StreamWriter streamWriter = File.CreateText(path);
			try {
				streamWriter.Write(contents);			
				streamWriter.Close();
				
				Logger.Log("File Saved: " + path + "\n" + contents, Logger.Channel.ASSET_LOADING);
				return true;
			}
			catch (Exception e) {
				streamWriter.Close();
				Logger.LogError("Error writing file: " + e.Message, Logger.Channel.ASSET_LOADING);
				return false;
			}
		}
		
		public static string ComputeAssetBundleMD5(string filePath){
			if( !File.Exists( filePath)){
				throw new Exception("AssetBundleHelper.ComputeAssetBundleMD5 - File does not exist: " + filePath);
			}
			
			FileInfo fi = new FileInfo( filePath);
			// FileShare.ReadWrite lets the file be hashed while another handle has it open for
			// writing.
			FileStream fs = File.Open(fi.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
			byte[] thehash = md5.ComputeHash(fs);
			fs.Close();
			
			return AssetBundleHelper.ByteArrayToHexString(thehash);
		}
		
		public static string ComputeAssetBundleMD5(byte[] bytes){
			Stream st = new MemoryStream(bytes);
			
			MD5 md5;
			
			md5 = new MD5CryptoServiceProvider(); 
			
			return ByteArrayToHexString( md5.ComputeHash(st));
		}
		
		
		
		/// <summary>
		/// Each byte becomes two lowercase digits, so 0x0A gives "0a"; a 16-byte MD5 becomes 32
		/// characters and a 20-byte SHA1 becomes 40.
		/// </summary>
		private static string ByteArrayToHexString(byte[] arrInput)
		{
		    StringBuilder sOutput = new StringBuilder(arrInput.Length);
		    for (int i = 0; i < arrInput.Length; i++)
		    {
		        sOutput.Append( arrInput[i].ToString("x2"));
		    }
		    return sOutput.ToString();
		}

		
		public static string ComputeStringSHA1(string inputString){
			SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
			
			// Encoding.Default depends on the machine, so the same string can hash differently on
			// different systems.
			byte[] bytes = Encoding.Default.GetBytes( inputString);
			
			return ByteArrayToHexString( sha1.ComputeHash( bytes));
		}
		
		/// <summary>
		/// The method returns Android on every device, and GetAllPlatformBundles filters by this
		/// value.
		/// </summary>
		public static BundlePlatform GetRuntimeMobilePlatform(){
			return BundlePlatform.Android; 
		}
		#endregion
	}
	
	
}
