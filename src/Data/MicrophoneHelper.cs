/*
 * Lazily created singleton that records from the default microphone and keeps recordings as files
 * in a Record folder under the persistent data path. Init clamps the recording frequency to the
 * device maximum, reads the custom-records flag from PlayerPrefs and loads every saved file into
 * records. Clips use a small custom format written by AudioClipToBytes and read back by
 * BytesToAudioClip: an 8-byte header of channels and frequency, followed by 16-bit samples.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Game.Scripts.Data
{
    public class MicrophoneHelper
    {
        static MicrophoneHelper _Instance;

        /// <summary>
        /// 录音目录
        /// </summary>
        private string _recordDirectoryPath = string.Empty;
        /// <summary>
        /// 录音记录文件后缀
        /// </summary>
        public string recordFileExtension = ".ljrrd";
        /// <summary>
        /// 录音频率
        /// </summary>
        public int frequency = 44100;
        /// <summary>
        /// 录音记录
        /// </summary>
        public AudioClip[] records;
        /// <summary>
        /// 是否启用自定义录音
        /// </summary>
        public bool enableCustomRecords;

        private MicrophoneHelper( ) { }

        public static MicrophoneHelper Instance
        {
            get
            {
                if( _Instance == null )
                {
                    _Instance = new MicrophoneHelper( );
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Built on first read from Application.persistentDataPath and ends in a slash, so file
        /// names are appended directly.
        /// </summary>
        public string recordDirectoryPath
        {
            get
            {
                if( string.IsNullOrEmpty( _recordDirectoryPath ) )
                {
                    _recordDirectoryPath = Application.persistentDataPath + "/Record/";
                }
                return _recordDirectoryPath;
            }
        }

        public void Init( )
        {
            ELROREL.Core.Debuger.Log( "[MicrophoneHelper]: recordDirectoryPath=" + recordDirectoryPath );
            if( IsEnabled( ) )
            {
                //检测可用录音设备
                for( int i = 0; i < Microphone.devices.Length; i++ )
                {
                    ELROREL.Core.Debuger.Log( "[MicrophoneHelper]: available device: (" + i + ") " + Microphone.devices[i] );
                }

                int minFreq = 0;
                int maxFreq = 0;
                // A null device name asks about the default microphone.
                Microphone.GetDeviceCaps( null , out minFreq , out maxFreq );
                ELROREL.Core.Debuger.Log( "[MicrophoneHelper]: minFreq=" + minFreq + " maxFreq=" + maxFreq );
                // Lowers frequency to the device maximum when one is reported; a maximum of 0
                // leaves 44100 as is. For example, a 16000 maximum makes frequency 16000.
                if( maxFreq > 0 )
                {
                    frequency = frequency > maxFreq ? maxFreq : frequency;
                }
                ELROREL.Core.Debuger.Log( "[MicrophoneHelper]: frequency=" + frequency );
            }
            // These run even without a microphone, so saved records still load on any device.
            ReadEnableCustomRecordsValue( );
            UpdateRecords( );
        }

        /// <summary>
        /// 读取跳伞音效开启状态
        /// </summary>
        public void ReadEnableCustomRecordsValue( )
        {
            bool value;
            // The flag is stored as the string from bool.ToString, True or False. A missing key
            // reads as false, and an unparsable value also gives false.
            if( bool.TryParse( PlayerPrefs.GetString( "mic_EnableCustomRecords" , "false" ) , out value ) == false )
            {
                value = false;
            }
            enableCustomRecords = value;
        }

        /// <summary>
        /// 写入跳伞音效开启状态
        /// </summary>
        /// <param name="value"></param>
        public void WriteEnableCustomRecordsValue( bool value )
        {
            enableCustomRecords = value;
            PlayerPrefs.SetString( "mic_EnableCustomRecords" , enableCustomRecords.ToString( ) );
            PlayerPrefs.Save( );
        }

        /// <summary>
        /// 更新录音
        /// </summary>
        public void UpdateRecords( )
        {
            // records is cleared first, so it stays null when the folder has no matching files. A
            // failing file is logged and left out instead of stopping the loop.
            records = null;

            Data.FileSystemHelper.Instance.CreateDirectory( recordDirectoryPath );

            string[] arr_filePath = Data.FileSystemHelper.Instance.GetFilePaths( recordDirectoryPath , "*" + recordFileExtension );
            if( arr_filePath != null && arr_filePath.Length > 0 )
            {
                List<AudioClip> list_record = new List<AudioClip>( );
                for( int i = 0; i < arr_filePath.Length; i++ )
                {
                    try
                    {
                        byte[] data = Data.FileSystemHelper.Instance.ReadData( arr_filePath[i] );
                        // The clip is named after the file name with its extension, the same form
                        // DeleteRecord accepts.
                        AudioClip clip = BytesToAudioClip( Data.FileSystemHelper.Instance.GetFileName( arr_filePath[i] ) , data );
                        if( clip != null )
                        {
                            list_record.Add( clip );
                        }
                    }
                    catch( Exception ex )
                    {
                        ELROREL.Core.Debuger.Log( "[MicrophoneHelper]: UpdateRecords filepath=" + arr_filePath[i] + " Error:" + ex );
                    }
                }
                records = list_record.ToArray( );
            }
        }

        /// <summary>
        /// 保存录音
        /// </summary>
        public void SaveRecord( AudioClip clip )
        {
            // File names carry the time to the second, so two saves in the same second write the
            // same path and the second replaces the first.
            string filePath = recordDirectoryPath + "RD" + DateTime.Now.ToString( "yyyyMMddHHmmss" ) + recordFileExtension;
            byte[] data = AudioClipToBytes( clip );
            if( data != null )
            {
                Data.FileSystemHelper.Instance.WriteData( filePath , data );
            }
        }

        /// <summary>
        /// 删除录音
        /// </summary>
        public void DeleteRecord( string name )
        {
            // Adds the extension only when it is missing, so a name with or without it maps to the
            // same file.
            name = name.EndsWith( recordFileExtension ) ? name : name + recordFileExtension;
            string filePath = recordDirectoryPath + name;
            Data.FileSystemHelper.Instance.DeleteFile( filePath );
        }

        /// <summary>
        /// 录音是否为空
        /// </summary>
        public bool RecordsIsNullOrEmpty( )
        {
            return records == null || records.Length == 0;
        }

        /// <summary>
        /// 是否启用
        /// </summary>
        public bool IsEnabled( )
        {
            return Microphone.devices != null && Microphone.devices.Length > 0;
        }

        /// <summary>
        /// 开始录制语音
        /// </summary>
        public AudioClip StartRecord( bool loop , int lengthSec , int frequency )
        {
            // Returns null when no microphone exists; a null device name records from the default
            // device.
            AudioClip clip = null;
            if( IsEnabled( ) )
            {
                clip = Microphone.Start( null , loop , lengthSec , frequency );
            }
            return clip;
        }
        
        /// <summary>
        /// 开始录制语音
        /// </summary>
        public AudioClip StartRecord( bool loop , int lengthSec )
        {
            return StartRecord( loop , lengthSec , frequency );
        }

        /// <summary>
        /// 结束麦克风录音
        /// </summary>
        public void EndRecord( )
        {
            if( IsEnabled( ) && Microphone.IsRecording( null ) )
            {
                Microphone.End( null );
            }
        }

        /// <summary>
        /// 录音转换为字节数组
        /// </summary>
        public byte[] AudioClipToBytes( AudioClip clip )
        {
            byte[] clipBytes = null;
            if( clip != null )
            {
                int channels = clip.channels;//声道
                int frequency = clip.frequency;//频率
                //转换数据
                float[] arr = new float[clip.samples * clip.channels];
                clip.GetData( arr , 0 );
                // Layout: bytes 0-3 hold channels and bytes 4-7 hold frequency as Int32, then two
                // bytes per sample. For example, one second of mono at 44100 is 44100 samples, so
                // 88200 + 8 = 88208 bytes.
                clipBytes = new byte[( arr.Length * 2 ) + 8];

                byte[] channelsBytes = BitConverter.GetBytes( channels );
                byte[] frequencyBytes = BitConverter.GetBytes( frequency );
                channelsBytes.CopyTo( clipBytes , 0 );
                frequencyBytes.CopyTo( clipBytes , 4 );

                byte[] temp = null;
                for( int i = 0; i < arr.Length; ++i )
                {
                    // Each float is scaled by 32767 and cast to short, dropping the fraction, so
                    // 0.5 becomes 16383. BitConverter uses the machine's byte order for both the
                    // header and the samples.
                    temp = BitConverter.GetBytes( (short)( arr[i] * short.MaxValue ) );
                    temp.CopyTo( clipBytes , ( i * 2 ) + 8 );
                }
            }
            return clipBytes;
        }

        /// <summary>
        /// 获取字节数组转换为录音
        /// </summary>
        public AudioClip BytesToAudioClip( string name , byte[] data )
        {
            AudioClip clip = null;
            if( data != null && data.Length > 0 )
            {
                int channels = 1;
                int frequency = 44100;
                // The sample count is the byte length after the header, halved, so 88208 bytes
                // give 44100. Data shorter than the 8-byte header throws here or in ToInt32, which
                // UpdateRecords catches and logs.
                float[] arr = new float[( data.Length - 8 ) / 2];
                channels = BitConverter.ToInt32( data , 0 );
                frequency = BitConverter.ToInt32( data , 4 );
                short temp = 0;
                for( int i = 0; i < arr.Length; ++i )
                {
                    temp = BitConverter.ToInt16( data , ( i * 2 ) + 8 );
                    // Dividing by 32767 maps each short back to roughly -1 to 1; 16383 gives about
                    // 0.49998.
                    arr[i] = temp / (float)short.MaxValue;
                }
                clip = AudioClip.Create( name , arr.Length , channels , frequency , false );
                clip.SetData( arr , 0 );
            }
            return clip;
        }
    }
}
