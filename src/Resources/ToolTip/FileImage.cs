using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

namespace Autodesk.Inventor.InvAIRLookResources.ToolTip
{
	/// <summary>
	/// stm1: X, X, 0(Int32) ; 32 bit to indicate file style
	///       X, X, X, 0, 0 ,0(int32), s-t-r-i-n-g with count ; Just these 20 bytes of data
	///                                  offset, end with 00
	/// </summary>
	public class FileImage
	{
		private int	mHeaderLength;
		private	int	mItemCount;
		private System.IO.Stream mFileStream = null;
		private SortedList<string,ToolTipItem>	mItems = new SortedList<string,ToolTipItem>();

		public FileImage(string filename)
		{
			try
			{
				mFileStream = new System.IO.FileStream(filename,FileMode.Open, FileAccess.Read, FileShare.Read);
				FromStream(mFileStream);
			}
			catch(Exception e)
			{
			}
		}

		~FileImage()
		{
			if(mFileStream != null)
			{
				mFileStream.Close();
			}
		}

		/// <summary>
		/// We look up the item of a special command to get a memory stream for it
		/// </summary>
		/// <param name="cmdId"></param>
		/// <returns></returns>
		public System.IO.Stream GetMemoryFile(string cmdId)
		{
			if(mFileStream == null)
			{	return null;	}
			try
			{
				ToolTipItem item = mItems[cmdId];
				if(item != null)
				{	return item.GetMemoryStreamFromStream (mFileStream);	}
			}
			catch(Exception e)
			{
			}
			return null;
		}

		/// <summary>
		/// Parse a file to get the information, this is for dynamic loading
		/// </summary>
		/// <param name="stm"></param>
		/// <returns></returns>
		private bool FromStream(Stream stm)
		{
			if(!Util.ReadStream(stm, ref mHeaderLength))	{	return false;	}
			if(!Util.ReadStream(stm, ref mItemCount))		{	return false;	}

			mItems.Capacity = mItemCount;

			// the two 32bit integers are counted in the header length;
			//hence minus the integers at length/itmecount
			byte[] arr = new byte[mHeaderLength-4-4];
			try
			{
				stm.Read(arr,0,arr.Length);
				int offset = 0;
				while(offset < arr.Length)
				{
					string name="";
					ToolTipItem item = new ToolTipItem();
					if(Util.ReadByteArray(arr, ref offset, ref name) &&
						item.FromByteArray(arr, ref offset))
					{
						mItems[name] = item;
					}
					else
					{	return false;	}
				}
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.Message);
				return false;
			}
			arr = null;
			return true;
		}
	}

	internal class ToolTipItem
	{
		private int mOffset;
		private int mLength;

		public ToolTipItem(){}

		/// <summary>
		/// Get the image file as stream
		/// </summary>
		/// <param name="stm"></param>
		/// <returns></returns>
		public System.IO.Stream GetMemoryStreamFromStream(Stream stm)
		{
			byte[] bArr = null;
			try
			{
				stm.Seek(mOffset, SeekOrigin.Begin);
				bArr = new byte[mLength];
				stm.Read(bArr, 0, mLength);
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.Message);
				return null;
			}
			try
			{
				return new System.IO.MemoryStream(bArr);
			}
			catch(Exception e)
			{
				System.Console.WriteLine(e.Message);
				return null;
			}
		}

		public bool FromByteArray(byte[] arr, ref int offset )
		{
			return Util.ReadByteArray(arr, ref offset, ref mOffset) &&
				Util.ReadByteArray(arr, ref offset, ref mLength);
		}

	}

	public sealed class Util
	{
		public static bool WriteStream(Stream stm, int data)
		{
			byte[] arr = System.BitConverter.GetBytes(data);
			try
			{	stm.Write(arr,0,arr.Length);	return true;	}
			catch
			{	return false;	}
		}

		public static bool WriteStream(Stream stm, string data)
		{
			byte[] arr = System.Text.Encoding.ASCII.GetBytes(data);
			if(!WriteStream(stm, arr.Length))
			{	return false;	}

			try
			{	stm.Write(arr,0,arr.Length);	return true;	}
			catch
			{	return false;	}
		}

		public static bool ReadStream(Stream stm, ref int data)
		{
			byte[] arr = new byte[4];
			try
			{
				stm.Read(arr,0,4);
				data = BitConverter.ToInt32(arr, 0);
				return true;
			}
			catch
			{	return false;	}
		}

		public static bool ReadStream(Stream stm, ref string data)
		{
			int len=0;
			if(!ReadStream(stm, ref len))
			{	return false;	}

			try
			{
				byte[] arr = new byte[len];
				stm.Read(arr,0,len);
				data = Encoding.ASCII.GetString(arr);
				return true;
			}
			catch
			{	return false;	}
		}

		public static bool ReadByteArray(byte[] arr, ref int offset, ref int data)
		{
			try
			{
				data = BitConverter.ToInt32(arr, offset);
				offset += 4;
				return true;
			}
			catch
			{	return false;	}
		}

		public static bool ReadByteArray(byte[] arr, ref int offset, ref string data)
		{
			int len=0;
			if(!ReadByteArray(arr, ref offset, ref len))
			{	return false;	}

			try
			{
				data = Encoding.ASCII.GetString(arr, offset, len);
				offset += len;
				return true;
			}
			catch
			{	return false;	}
		}
	}
}
