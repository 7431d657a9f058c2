/*
 * Lazily created singleton wrapping System.IO so callers can create, list, read, write and delete
 * files and folders. Most calls check that the path exists first, so a missing file or folder
 * gives a no-op or a null result. Reads and writes move whole byte arrays at once.
 */
using System.IO;

namespace Assets.Game.Scripts.Data
{
    public class FileSystemHelper
    {
        static FileSystemHelper _Instance;

        private FileSystemHelper( ) { }

        public static FileSystemHelper Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new FileSystemHelper( );
                }
                return _Instance;
            }
        }

        public void CreateDirectory( string path )
        {
            if( !Directory.Exists( path ) )
            {
                Directory.CreateDirectory( path );
            }
        }

        /// <summary>
        /// With recursive left false, Directory.Delete throws if the folder still has contents.
        /// </summary>
        public void DeleteDirectory( string path , bool recursive = false )
        {
            if( Directory.Exists( path ) )
            {
                Directory.Delete( path , recursive );
            }
        }

        /// <summary>
        /// Returns null, not an empty array, when the folder is missing, so callers must check both
        /// cases.
        /// </summary>
        public string[] GetFilePaths( string path , string searchPattern )
        {
            string[] paths = null;
            if( Directory.Exists( path ) )
            {
                paths = Directory.GetFiles( path , searchPattern );
            }
            return paths;
        }

        /// <summary>
        /// FileInfo.Name gives the last path part with its extension, e.g. a/b/c.ljrrd gives
        /// c.ljrrd.
        /// </summary>
        public string GetFileName( string filePath )
        {
            FileInfo file = new FileInfo( filePath );
            return file.Name;
        }

        public void DeleteFile( string filePath )
        {
            if( File.Exists( filePath ) )
            {
                File.Delete( filePath );
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the new data replaces it entirely.
        /// </summary>
        public void WriteData( string filePath , byte[] data )
        {
            using( FileStream stream = File.Open( filePath , FileMode.Create , FileAccess.ReadWrite ) )
            {
                stream.Write( data , 0 , data.Length );
                stream.Close( );
            }
        }

        /// <summary>
        /// Returns null when the file does not exist; otherwise it returns a buffer sized to the
        /// file length.
        /// </summary>
        public byte[] ReadData( string filePath )
        {
            byte[] data = null;
            if( File.Exists( filePath ) )
            {
                using( FileStream stream = File.Open( filePath , FileMode.Open , FileAccess.Read ) )
                {
                    data = new byte[stream.Length];
                    stream.Read( data , 0 , data.Length );
                    stream.Close( );
                }
            }
            return data;
        }
    }
}
