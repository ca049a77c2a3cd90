/*
 * Serializes the address book tree and its headers into a compact binary cache and reads it back.
 * Save flattens everything into three pools: Int16 slots holding counts, lengths and tag indexes;
 * a char pool holding string text back to back; and a table of up to 256 tag names. It then writes
 * the pool sizes and contents to fast.data. Load reads the pools and rebuilds the headers and
 * department tree into the given parser. Strings carry no offsets, so Load must consume them, and
 * allocate slots, in exactly the order Save used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using System.IO;
using System.Windows;

namespace ContacterBook.Data
{
	public class TFastData
	{
		/// <summary>
		/// FField through FHeader mirror the slot layouts: a field takes 3 slots (name tag, value
		/// length, attribute tag), a person 2, a department 4 and a header 2.
		/// </summary>
		private class FField
		{
			private Int16 name;
			private Int16 value;
			private Int16 attribute;
		}

		private class FPerson
		{
			private Int16 name;
			private Int16 fieldCount;
		}

		private class FDepartment
		{
			private Int16 name;
			private Int16 fieldCount;
			private Int16 personsCount;
			private Int16 departsCount;
		}

		private class FHeader
		{
			private Int16 name;
			private Int16 value;
		}

		/// <summary>
		/// One tag table entry; tagName has room for 31 chars, and len gives the stored name
		/// length.
		/// </summary>
		private class FTagString
		{
			public Int16 len;
			public Char[] tagName = new Char[31];
		}

		/// <summary>
		/// Slot pool and its next free index; lengths and counts are stored as Int16, so each must
		/// stay at or below 32767.
		/// </summary>
		private Int16[] dataBase;
		private int dataPtr;
		/// <summary>
		/// Char pool, read and written strictly in sequence through strPtr.
		/// </summary>
		private Char[] strBase;
		private int strPtr;
		private FTagString[] tagBase;
		private Int16 tagCount;
		/// <summary>
		/// Tag strings rebuilt by Load; a slot value n maps to tags[n - 1].
		/// </summary>
		private string[] tags;
		private string filePath;
		private TAddBookParser parser;

		public TFastData()
		{
			filePath = TApplication.fastDataPath;
			tagBase = new FTagString[256];
			for(int i = 0; i < 256; i++)
			{
				tagBase[i] = new FTagString();
			}
			tags = new String[256];
		}

		/// <summary>
		/// Reserves nChars consecutive slots and returns the first index; the caller fills them
		/// later through that index.
		/// </summary>
		private int AllocData(int nChars)
		{
			int t = dataPtr;
			dataPtr += nChars;
			return t;
		}

		/// <summary>
		/// Appends the text to the char pool and returns its length for the slot. Null and empty
		/// strings both give 0, so both load back as null.
		/// </summary>
		private Int16 SaveString(string str)
		{
			if (str == null) return 0;
			Int16 len = (Int16)str.Length;
			for (int i = 0; i < len; i++)
				strBase[strPtr++] = str[i];
			return len;
		}

		/// <summary>
		/// Takes the next len chars from the current strPtr, so calls must follow the write order.
		/// </summary>
		private string LoadString(int len)
		{
			if (len == 0) return null;
			string wholeStr = "";
			for (int i = 0; i < strBase.Length; i++)
			{
				wholeStr += strBase[i];
			}
			string r = wholeStr.Substring(strPtr, len);
			strPtr += len;
			return r;
		}

		/// <summary>
		/// Returns the 1-based index of an equal existing tag, or adds the tag and returns the new
		/// count; 0 stands for null. For example, saving "a", "b", "a" gives 1, 2, 1.
		/// </summary>
		private Int16 SaveTag(string str)
		{
			if (str == null) return 0;
			int i = 0;
			while (i < tagCount)
			{
				string tagStr = "";
				for (int j = 0; j < tagBase[i].len; j++)
				{
					tagStr += tagBase[i].tagName[j];
				}
				if (str.Equals(tagStr)) break;
                i++;
			}
			if (i < tagCount) return (Int16)(i + 1);
			tagBase[i].tagName = str.ToCharArray();
			tagBase[i].len = (Int16)str.Length;

			tagCount++;
            if (tagCount > 255)
            {
                tagCount = 255;
            }
			return tagCount;
		}

		private string LoadTag(int index)
		{
			if (index == 0) return null;
			return tags[index - 1];
		}

		/// <summary>
		/// Slot layout: the header count, then for each pair the key length and the value length;
		/// the texts go to the char pool.
		/// </summary>
		private void SaveHeaders()
		{			
				Dictionary<string, string>.KeyCollection strCollect = parser.headers.Keys;
				int cnt = strCollect.Count;
				dataBase[dataPtr++] = (Int16)cnt;										// No.1	    ncount
				foreach (string key in strCollect)
				{
					string value = parser.headers[key];
					dataBase[dataPtr++] = SaveString(key);								// No.2	    string len
					dataBase[dataPtr++] = SaveString(value);								// No.3	    string len
				}						
		}

		private void LoadHeaders()
		{
			Int16 cnt = dataBase[dataPtr++];											// No.1      count header
			for (int i = 0; i < cnt; i++)
			{
				string key = LoadString(dataBase[dataPtr++]);						// No.2
				string value = LoadString(dataBase[dataPtr++]);						// No.3
				parser.headers.Add(key, value);
			}			
		}

		/// <summary>
		/// Fills the three slots at fField reserved by the caller: name tag, value length and
		/// attribute tag.
		/// </summary>
		private void SaveField(TField field, int fField)
		{
			dataBase[fField++] = SaveTag(field.name);
			dataBase[fField++] = SaveString(field.value);
			dataBase[fField++] = SaveTag(field.attribute);
		}

		private TField LoadField(int fField)
		{
			TField r = new TField();
            r.name = LoadTag(dataBase[fField++]);
			r.value = LoadString(dataBase[fField++]);
            r.attribute = LoadTag(dataBase[fField++]);
			return r;
		}

		/// <summary>
		/// Fills the person's two slots at fPerson, then reserves a block of 3 slots per field
		/// after everything allocated so far.
		/// </summary>
		private void SavePerson(TPerson person, int fPerson)
		{
			dataBase[fPerson++] = SaveString(person.name);
			dataBase[fPerson++] = (Int16)person.fields.Count;
			if (person.fields.Count > 0)
			{
				int fb2 = AllocData(3 * person.fields.Count);
				for (int i = 0; i < person.fields.Count; i++)
				{
					SaveField(person.fields[i], fb2);
					fb2 += 3;
				}
			}
		}

		/// <summary>
		/// Mirrors SavePerson: the field block starts at the current dataPtr, which is where Save
		/// allocated it at the same point.
		/// </summary>
		private TPerson LoadPerson(int fPerson)
		{
			TPerson person = new TPerson();
			person.name = LoadString(dataBase[fPerson++]);
			Int16 count = dataBase[fPerson++];
			int fb2 = dataPtr;
			dataPtr += 3 * count;
			for (int i = 0; i < count; i++)
			{
				TField field = LoadField(fb2);
				person.fields.Add(field);
				fb2 += 3;
			}
			return person;
		}

		/// <summary>
		/// fDepart 0 marks the top department, which gets its own 4 slots; the header count always
		/// occupies index 0, so no nested department starts there. The 4 slots hold name length,
		/// field count, person count and subdepartment count. The blocks follow in that order:
		/// fields, persons, each person's fields, then subdepartments depth first.
		/// </summary>
		private void SaveDepartment(TDepartment depart, int fDepart)
		{
			if (fDepart == 0) fDepart = AllocData(4);

			dataBase[fDepart++] = SaveString(depart.name);
			dataBase[fDepart++] = (Int16)depart.fields.Count;

			if (depart.fields.Count > 0)
			{
				int fb2 = AllocData(3 * depart.fields.Count);
				for (int i = 0; i < depart.fields.Count; i++)
				{
					SaveField(depart.fields[i], fb2);
					fb2 += 3;
				}
			}

			dataBase[fDepart++] = (Int16)depart.persons.Count;
			if (depart.persons.Count > 0)
			{
				int fb2 = AllocData(2 * depart.persons.Count);
				for (int i = 0; i < depart.persons.Count; i++)
				{
					SavePerson(depart.persons[i], fb2);
					fb2 += 2;
				}
			}

			dataBase[fDepart++] = (Int16)depart.subDeparts.Count;
			if (depart.subDeparts.Count > 0)
			{
				int fb2 = AllocData(4 * depart.subDeparts.Count);
				for (int i = 0; i < depart.subDeparts.Count; i++)
				{
					SaveDepartment(depart.subDeparts[i], fb2);
					fb2 += 4;
				}
			}
		}

		/// <summary>
		/// Reads the four slots, then advances dataPtr through the field, person and subdepartment
		/// blocks in the same order Save reserved them, setting each child's parent.
		/// </summary>
		private TDepartment LoadDepartment(int fDepart)
		{
			TDepartment depart = new TDepartment();
			depart.name = LoadString(dataBase[fDepart++]);
			Int16 fieldCount = dataBase[fDepart++];
			Int16 personCount = dataBase[fDepart++];
			Int16 subCount = dataBase[fDepart++];
			int fb2 = dataPtr;
			dataPtr += 3 * fieldCount;
			for (int i = 0; i < fieldCount; i++)
			{
				TField field = LoadField(fb2);
				depart.fields.Add(field);
				fb2 += 3;
			}
			fb2 = dataPtr;
			dataPtr += 2 * personCount;
			for (int i = 0; i < personCount; i++)
			{
				TPerson person = LoadPerson(fb2);
				person.parent = depart;
				depart.persons.Add(person);
				fb2 += 2;
			}
			fb2 = dataPtr;
			dataPtr += 4 * subCount;
			for (int i = 0; i < subCount; i++)
			{
				TDepartment subDepart = LoadDepartment(fb2);
				subDepart.parent = depart;
				depart.subDeparts.Add(subDepart);
				fb2 += 4;
			}
			return depart;
		}

		public void Save(TAddBookParser aParser)
		{			
			// The buffers have a fixed size: 512 * 1024 = 524288 slots, and four times that,
			// 2097152 chars. File layout: the three used sizes as Int32, the used slots, the used
			// chars, then for each tag its Int16 length and 31 chars padded with '\0'.
			int dataBaseSize = 512 * 1024;
			int strBaseSize = 4 * dataBaseSize;
			dataBase = new Int16[dataBaseSize];
			dataPtr = 0;
			strBase = new Char[strBaseSize];
			strPtr = 0;
			tagCount = 0;
			parser = aParser;
			SaveHeaders();
			SaveDepartment(parser.topDepartment, 0);
			int aPtr = dataPtr;
			int bPtr = strPtr;
			int cPtr = tagCount;
			try
			{
				using (IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication())
				using (IsolatedStorageFileStream st = new IsolatedStorageFileStream(filePath, FileMode.Create, fs))
				using (BinaryWriter dw = new BinaryWriter(st))
				{
					dw.Write(aPtr);						//No.0             aPtr （INT32）
					dw.Write(bPtr);						//No.1	           bPtr （INT32）
					dw.Write(cPtr);						//No.2	            cPtr  （INT32）
					for (int i = 0; i < aPtr; i++) dw.Write(dataBase[i]);					//dataBase     (2bytes * dataPtr)
					for (int i = 0; i < bPtr; i++) dw.Write(strBase[i]);					//strBase      (strPtr chars)
					for (int i = 0; i < cPtr; i++)                                         //(len + 31 chars) * tagCount
					{
						dw.Write(tagBase[i].len);
						// Names longer than 31 chars are cut to 31; shorter ones are padded.
						for (int j = 0; j < 31; j++) dw.Write(j < tagBase[i].tagName.Length ? tagBase[i].tagName[j] : '\0');
					}
					dw.Close();
					dw.Dispose();
					st.Close();
					fs.Dispose();
					st.Dispose();
				}
			}
			catch (Exception e)
			{
				// Write errors are shown to the user and not rethrown.
				MessageBox.Show(e.Message + "\nWrite");
			}

		}
		
		/// <summary>
		/// Returns false after showing the message when the file is missing or cannot be read.
		/// Otherwise it rebuilds tags, headers and the tree into aParser and returns true.
		/// </summary>
		public bool Load(TAddBookParser aParser)
		{
			try
			{
				using (IsolatedStorageFile fs = IsolatedStorageFile.GetUserStoreForApplication())
				using (IsolatedStorageFileStream st = new IsolatedStorageFileStream(filePath, FileMode.Open, fs))
				using (BinaryReader dr = new BinaryReader(st))
				{
					parser = aParser;
					int aPtr = dr.ReadInt32();
					int bPtr = dr.ReadInt32();
					int cPtr = dr.ReadInt32();
					dataBase = new Int16[aPtr];
					strBase = new char[bPtr];
					dataPtr = 0;
					strPtr = 0;
					tagCount = (Int16)cPtr;
					for (int i = 0; i < aPtr; i++) dataBase[i] = dr.ReadInt16();
					for (int i = 0; i < bPtr; i++) strBase[i] = dr.ReadChar();
					for (int i = 0; i < cPtr; i++)
					{
						tagBase[i].len = dr.ReadInt16();
						for (int j = 0; j < 31; j++) tagBase[i].tagName[j] = dr.ReadChar();
					}
					dr.Close();
					dr.Dispose();
					st.Close();
					fs.Dispose();
					st.Dispose();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(e.Message);
				return false;
			}
			for (int i = 0; i < tagCount; i++)
			{
				string tagStr = "";
				// The rebuilt length is bounded by the 31 stored chars, so a longer original name
				// comes back cut.
				for (int j = 0; j < tagBase[i].len && j < tagBase[i].tagName.Length; j++)
				{
					tagStr += tagBase[i].tagName[j];
				}
				tags[i] = tagStr;
			}
			// Headers come first because Save wrote them first; the top department's 4 slots
			// follow directly after them.
			LoadHeaders();
			int topPtr = dataPtr;
			dataPtr += 4;
			parser.topDepartment=LoadDepartment(topPtr);
			return true;
		}
	}
}
