/*
 * Renders COE objects read through CoeUtils as indented text, showing each parameter's name, type
 * and, in verbose mode, its value. PrintObject writes an object's name, then passes each of its
 * parameters to PrintParam. PrintParam calls back into PrintObject for embedded objects, so
 * nesting recurses until MAXLEVEL. All output goes through printf, which writes to the console
 * and, while the shared static _BuildString is set, also appends to it. The file-level entry
 * points open a file, read and print each object, release it, and close the file. The
 * string-returning variants set _BuildString for the length of one call and clear it afterwards.
 */
using System;
using System.Text;

namespace SelviZa.Coexchange
{
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public static class CoePrint
	{
		/// <summary>
		/// Upper limit on how many array elements are printed; longer arrays are cut to this many
		/// and end with "...".
		/// </summary>
		private const int MAXPRINTLIST = 400;
		/// <summary>
		/// Deepest nesting level PrintObject will print; objects beyond it produce no output at
		/// all.
		/// </summary>
		private const int MAXLEVEL = 15;

		/// <summary>
		/// Collect console output.
		/// </summary>
		private static StringBuilder _BuildString = null;

		/// <summary>
		/// Indexed by the integer that CoepGetBool returns, so 0 prints "false" and 1 prints
		/// "true".
		/// </summary>
		static readonly string[] BoolVal = { "false", "true" };

		/// <summary>
		/// Two spaces per level, so level 3 gives six spaces.
		/// </summary>
		static string Indent(uint level)
		{
			return new String(' ', (int)(2 * level));
		}

		/// <summary>
		/// Prints the character code as uppercase hex, so a char with code 65 prints as 41. Because
		/// char is unsigned, only code zero reaches the second branch.
		/// </summary>
		static string CharVal(char val)
		{
			return val > 0 ? String.Format("{0:X}", (int)val)
						   : String.Format("-{0:x}", -val);
		}
		static string UcharVal(byte val) 
        { 
            return String.Format("{0:X}", (int)val); 
        }

		/// <summary>
		/// Every call writes to the console, even while text is also being collected into
		/// _BuildString for a returned string.
		/// </summary>
		public static void printf(string format, params object[] args)
		{
			if (_BuildString != null)
			_BuildString.AppendFormat(format, args);
			Console.Write(format, args);
		}

		/// <summary>
		/// Dump COEC object to stdout
		/// </summary>
		/// <param name="pObj">The Coec Object</param>
		/// <param name="pos">The object position in the file</param>
		/// <param name="verbose">Print parameter value if non-zero</param>
		public static void PrintCoecObject(IntPtr pObj, uint pos, int verbose)
		{
			printf("\n{0}) ", pos);
			// Starts at level 0, so the object's parameters are indented by two spaces.
			PrintObject(pObj, 0, verbose);
		}

		public static void PrintObject(IntPtr pObj, uint level, int verbose)
		{
			uint nParams;

			// A null handle prints nothing, which lets callers pass the results of failed lookups
			// straight in.
			if (pObj == IntPtr.Zero) return;

			// Guards the mutual recursion with PrintParam; with MAXLEVEL 15, levels 0 to 15 print
			// and anything deeper is dropped without a marker.
			if (level > MAXLEVEL) return;

			// The name is not indented. It either follows the "n) " header or ends the "name : "
			// line that PrintParam writes for an embedded object.
			printf("{0}\n", CoeUtils.CoeoGetName(pObj));
			CoeUtils.CoeoGetParamCount(pObj, out nParams);
			for (uint i = 0; i < nParams; ++i)
			{
				IntPtr pParam = CoeUtils.CoeoGetParam(pObj, i);
				// Parameters sit one level below their object, so they are indented two more
				// spaces than the object's own parameter line.
				PrintParam(pParam, level + 1, verbose);
			}
		}

		public static void PrintParam(IntPtr pParam, uint level, int verbose)
		{
			int type;

			if (pParam == IntPtr.Zero) return;
			CoeUtils.CoepGetType(pParam, out type);

			// Every type starts its line this way, and each case below appends the type name and
			// then, in verbose mode, the value.
			printf("{0}{1} : ", Indent(level), CoeUtils.CoepGetName(pParam));
			switch (type)
			{
				case CoeType.COE_BOOL:
					int bval;
					CoeUtils.CoepGetBool(pParam, out bval);
					printf("bool");
					if (verbose != 0) printf(" = {0}\n", BoolVal[bval]);
					break;

				case CoeType.COE_CHAR:
					char cval;
					CoeUtils.CoepGetChar(pParam, out cval);
					printf("char");
					if (verbose != 0) printf(" = {0}\n", CharVal(cval));
					break;

				case CoeType.COE_UCHAR:
					byte ucval;
					CoeUtils.CoepGetUchar(pParam, out ucval);
					printf("uchar");
					if (verbose != 0) printf(" = {0}\n", UcharVal(ucval));
					break;

				case CoeType.COE_SHORT:
					short sval;
					CoeUtils.CoepGetShort(pParam, out sval);
					printf("short");
					if (verbose != 0) printf(" = {0}\n", sval);
					break;

				case CoeType.COE_USHORT:
					ushort usval;
					CoeUtils.CoepGetUshort(pParam, out usval);
					printf("ushort");
					if (verbose != 0) printf(" = {0}\n", usval);
					break;

				case CoeType.COE_INT:
					int ival;
					CoeUtils.CoepGetInt(pParam, out ival);
					printf("int");
					if (verbose != 0) printf(" = {0}\n", ival);
					break;

				case CoeType.COE_UINT:
					uint uval;
					CoeUtils.CoepGetUint(pParam, out uval);
					printf("uint");
					if (verbose != 0) printf(" = {0}\n", uval);
					break;

				// Long values are read into a 32-bit int here, and ulong values into a uint.
				case CoeType.COE_LONG:
					int lval;
					CoeUtils.CoepGetLong(pParam, out lval);
					printf("long");
					if (verbose != 0) printf(" = {0}\n", lval);
					break;

				case CoeType.COE_ULONG:
					uint ulval;
					CoeUtils.CoepGetUlong(pParam, out ulval);
					printf("ulong");
					if (verbose != 0) printf(" = {0}\n", ulval);
					break;

				case CoeType.COE_FLOAT:
					float fval;
					CoeUtils.CoepGetFloat(pParam, out fval);
					printf("float");
					// Floats and doubles print with five decimal places, so 1.5 shows as 1.50000.
					if (verbose != 0) printf(" = {0:f5}\n", fval);
					break;

				case CoeType.COE_DOUBLE:
					double dval;
					CoeUtils.CoepGetDouble(pParam, out dval);
					printf("double");
					if (verbose != 0) printf(" = {0:f5}\n", dval);
					break;

				case CoeType.COE_STRING:
					string strval;
					CoeUtils.CoepGetString(pParam, out strval);
					printf("string");
					if (verbose != 0) printf(" = [{0}]\n", strval);
					break;

				// No type name is printed. The embedded object's name follows the colon, and its
				// parameters are indented one level below this parameter.
				case CoeType.COE_OBJECT:
					IntPtr objval;
					int r = CoeUtils.CoepGetCoecObject(pParam, out objval);
					// A zero result from the getter leaves only "name : " on the line.
					if (r == 0) break;
					PrintObject(objval, level, verbose);
					break;

				// Bool arrays print nothing after "name : ".
				case CoeType.COE_BOOL_ARRAY:
					break;

				case CoeType.COE_CHAR_ARRAY:

					char[] cArrayVals;
					// A zero result from the getter counts as an empty array, so cArrayVals is
					// never read in that case.
					int cArrayCnt = (CoeUtils.CoepGetCharArray(pParam, out cArrayVals) == 0 ? 0 : cArrayVals.Length);
					printf("char[{0}]", cArrayCnt);
					if (verbose != 0)
					{
						// Fewer than ten elements stay on the parameter's line; longer arrays
						// start on a new line indented one level deeper.
						if (cArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						cArrayCnt = cArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : cArrayCnt;

						for (int i = 0; i < cArrayCnt; ++i)
						{
							printf("{0} ", CharVal(cArrayVals[i]));
							// Breaks after every 20th element, but not after the last one. For 45
							// elements this gives lines of 20, 20 and 5.
							if (i + 1 < cArrayCnt && ((i + 1) % 20) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					// The count is clamped only in verbose mode, so without verbose "..." appears
					// only when the array has exactly 400 elements. In verbose mode it also
					// appears when the array has exactly 400.
					if (cArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_UCHAR_ARRAY:

					byte[] ucArrayVals;
					int ucArrayCnt =
					    (CoeUtils.CoepGetUcharArray(pParam, out ucArrayVals) == 0 ? 0 : ucArrayVals.Length);
					printf("uchar[{0}]", ucArrayCnt);
					if (verbose != 0)
					{
						if (ucArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						ucArrayCnt = ucArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : ucArrayCnt;

						for (int ucIndex = 0; ucIndex < ucArrayCnt; ++ucIndex)
						{
							printf("{0} ", UcharVal(ucArrayVals[ucIndex]));
							if (ucIndex + 1 < ucArrayCnt && ((ucIndex + 1) % 20) == 0)
							    printf("\n{0}", Indent(level + 1));
						}
					}
					if (ucArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;
			

				case CoeType.COE_SHORT_ARRAY:

					Int16[] sArrayVals;
					int sArrayCnt = (CoeUtils.CoepGetShortArray(pParam, out sArrayVals) == 0 ? 0 : sArrayVals.Length);
					printf("short[{0}]", sArrayCnt);
					if (verbose != 0)
					{
						if (sArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						sArrayCnt = sArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : sArrayCnt;

						for (int i = 0; i < sArrayCnt; ++i)
						{
							printf("{0} ", sArrayVals[i]);
							if (i + 1 < sArrayCnt && ((i + 1) % 20) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (sArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_USHORT_ARRAY:

					UInt16[] usArrayVals;
					int usArrayCnt =
					    (CoeUtils.CoepGetUshortArray(pParam, out usArrayVals) == 0 ? 0 : usArrayVals.Length);
					printf("ushort[{0}]", usArrayCnt);
					if (verbose != 0)
					{
						if (usArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						usArrayCnt = usArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : usArrayCnt;

						for (int i = 0; i < usArrayCnt; ++i)
						{
							printf("{0} ", usArrayVals[i]);
							if (i + 1 < usArrayCnt && ((i + 1) % 20) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (usArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_INT_ARRAY:

					int[] iArrayVals;
					int iArrayCnt = (CoeUtils.CoepGetIntArray(pParam, out iArrayVals) == 0 ? 0 : iArrayVals.Length);
					printf("int[{0}]", iArrayCnt);
					if (verbose != 0)
					{
						if (iArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						iArrayCnt = iArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : iArrayCnt;

						for (int i = 0; i < iArrayCnt; ++i)
						{
							printf("{0} ", iArrayVals[i]);
							if (i + 1 < iArrayCnt && ((i + 1) % 20) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (iArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_UINT_ARRAY:

					uint[] uiArrayVals;
					int uiArrayCnt = (CoeUtils.CoepGetUintArray(pParam, out uiArrayVals) == 0 ? 0 : uiArrayVals.Length);
					printf("uint[{0}]", uiArrayCnt);
					if (verbose != 0)
					{
						if (uiArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						uiArrayCnt = uiArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : uiArrayCnt;

						for (int i = 0; i < uiArrayCnt; ++i)
						{
							printf("{0} ", uiArrayVals[i]);
							if (i + 1 < uiArrayCnt && ((i + 1) % 20) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (uiArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_LONG_ARRAY:

					// Long array elements arrive as 32-bit ints, in the same way as the scalar
					// long case.
					int[] lArrayVals;
					int lArrayCnt = (CoeUtils.CoepGetLongArray(pParam, out lArrayVals) == 0 ? 0 : lArrayVals.Length);
					printf("long[{0}]", lArrayCnt);
					if (verbose != 0)
					{
						if (lArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						lArrayCnt = lArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : lArrayCnt;

						for (int i = 0; i < lArrayCnt; ++i)
						{
							printf("{0} ", lArrayVals[i]);
							if (i + 1 < lArrayCnt && ((i + 1) % 20) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (lArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_ULONG_ARRAY:

					uint[] ulArrayVals;
					int ulArrayCnt =
					    (CoeUtils.CoepGetUlongArray(pParam, out ulArrayVals) == 0 ? 0 : ulArrayVals.Length);
					printf("ulong[{0}]", ulArrayCnt);
					if (verbose != 0)
					{
						if (ulArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						ulArrayCnt = ulArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : ulArrayCnt;

						for (int i = 0; i < ulArrayCnt; ++i)
						{
							printf("{0} ", ulArrayVals[i]);
							if (i + 1 < ulArrayCnt && ((i + 1) % 20) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (ulArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_FLOAT_ARRAY:

					float[] fArrayVals;
					int fArrayCnt = (CoeUtils.CoepGetFloatArray(pParam, out fArrayVals) == 0 ? 0 : fArrayVals.Length);
					printf("float[{0}]", fArrayCnt);
					if (verbose != 0)
					{
						if (fArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						fArrayCnt = fArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : fArrayCnt;

						for (int i = 0; i < fArrayCnt; ++i)
						{
							printf("{0:f4} ", fArrayVals[i]);
							// Float and double arrays print four decimals per element and break
							// every 10 elements, so 25 values give lines of 10, 10 and 5.
							if (i + 1 < fArrayCnt && ((i + 1) % 10) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (fArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				case CoeType.COE_DOUBLE_ARRAY:

					double[] dArrayVals;
					int dArrayCnt = (CoeUtils.CoepGetDoubleArray(pParam, out dArrayVals) == 0 ? 0 : dArrayVals.Length);
					printf("double[{0}]", dArrayCnt);
					if (verbose != 0)
					{
						if (dArrayCnt < 10) printf(" = ");
						else printf(" = \n{0}", Indent(level + 1));

						dArrayCnt = dArrayCnt > MAXPRINTLIST ? MAXPRINTLIST : dArrayCnt;

						for (int i = 0; i < dArrayCnt; ++i)
						{
							printf("{0:f4} ", dArrayVals[i]);
							if (i + 1 < dArrayCnt && ((i + 1) % 10) == 0) printf("\n{0}", Indent(level + 1));
						}
					}
					if (dArrayCnt == MAXPRINTLIST) printf("...\n");
					else printf("\n");
					break;

				default:
					// Reached for any type code not listed above, including codes outside 1 to 24.
					printf("*error*\n");
					break;
			}
		}

		/// <summary>
		/// Read and print and entire .coe file
		/// </summary>
		public static void PrintCoeFile(string filename)
		{
			// The root handle must be closed with CoerClose once every object has been read from
			// it.
			IntPtr pRoot = CoeUtils.CoerOpen(filename);
			if (pRoot == IntPtr.Zero)
			{
				printf("Fail to open COE file {0}\n", filename);
				return;
			}
			uint nObj;
			CoeUtils.CoerGetObjectCount(pRoot, out nObj);
			for (uint i = 0; i < nObj; ++i)
			{
				IntPtr pObj = CoeUtils.CoerReadObject(pRoot, i);
				// The index i still advances past objects that cannot be read, so the printed
				// numbers match positions in the file.
				if (pObj == IntPtr.Zero) continue;
				printf("\n{0}) ", i);
				// File dumps are always verbose, so values are shown.
				PrintObject(pObj, 0, 1);
				// Each object is released right after printing, so only one is held at a time.
				CoeUtils.CoeoUnRef(ref pObj);
			}
			CoeUtils.CoerClose(ref pRoot);
		}

		public static string CoeObjectToString(IntPtr pObj)
		{
			if (pObj == IntPtr.Zero) 
			    return "";
			try
			{
			    // Set before printing so printf collects the text. The console still receives it
			    // too.
			    _BuildString = new StringBuilder(4096);
			    PrintObject(pObj, 0, 1);
			    return _BuildString.ToString();
			}
			finally
			{
			  // Cleared even if printing throws, so later printf calls stop appending to a builder
			  // nobody reads.
			  _BuildString = null;
			}
		}

		/// <summary>
		/// Read and print and entire .coe file
		/// </summary>
		public static string PrintCoeFile(string prefix, string filename, bool suppressHeader)
		{
			string name;

			IntPtr pRoot = CoeUtils.CoerOpen(filename);
			// An open failure is returned as text and nothing is written to the console.
			if (pRoot == IntPtr.Zero) return String.Format("Fail to open COE file {0}\n", filename);

			// Collection stays active for the whole loop, so every printf below, the prefix
			// included, ends up in the returned string.
			_BuildString = new StringBuilder(4096);

			try
			{
			   CoeUtils.CoerGetObjectCount(pRoot, out uint nObj);
			   for (uint i = 0; i < nObj; ++i)
			   {
			       IntPtr pObj = CoeUtils.CoerReadObject(pRoot, i);
			       if (pObj == IntPtr.Zero) continue;
	
			       if (suppressHeader)
			       {
				      name = CoeUtils.CoeoGetName(pObj);
				      // Each test compares only the name's prefix for the length given, so
				      // "Header" matches any name that starts with it. Skipped objects are
				      // released too.
				      if (String.Compare(name, 0, "Header", 0, 6) == 0 || String.Compare(name, 0, "Layer", 0, 5) == 0 ||
				          String.Compare(name, 0, "ModelSpace", 0, 10) == 0)
				      {
				          CoeUtils.CoeoUnRef(ref pObj);
				          continue;
				      }
			      }
			      // The prefix is passed as the format string, and it replaces the "n) " header
			      // that the other overload writes.
			      if (prefix != null) printf(prefix);
			      PrintObject(pObj, 0, 1);
			      CoeUtils.CoeoUnRef(ref pObj);
		        }
		        // The root is closed inside the try on success and in the catch on failure, so it
		        // is closed once on either path.
		        CoeUtils.CoerClose(ref pRoot);
		    }
			catch (Exception)
			{
			    // Objects already printed are discarded along with the partial text, and only the
			    // failure message is returned.
			    CoeUtils.CoerClose(ref pRoot);
			    _BuildString = null;
				return String.Format("Fail to process COE file {0}\n", filename);
			}
			
			// The text is read out before the builder is cleared, then the shared field is reset
			// for the next caller.
			string result = _BuildString.ToString();
			_BuildString = null;
			return result;
		}
	}

	/// <summary>
	/// Type codes 1 to 24 that CoepGetType reports and PrintParam switches on. Codes 1 to 13 are
	/// single values, with 13 an embedded object, and codes 14 to 24 are arrays in the same order
	/// as the scalars from bool to double.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class CoeType
	{
		public const int COE_BOOL = 1;
		public const int COE_CHAR = 2;
		public const int COE_UCHAR = 3;
		public const int COE_SHORT = 4;
		public const int COE_USHORT = 5;
		public const int COE_INT = 6;
		public const int COE_UINT = 7;
		public const int COE_LONG = 8;
		public const int COE_ULONG = 9;
		public const int COE_FLOAT = 10;
		public const int COE_DOUBLE = 11;
		public const int COE_STRING = 12;
		public const int COE_OBJECT = 13;
		public const int COE_BOOL_ARRAY = 14;
		public const int COE_CHAR_ARRAY = 15;
		public const int COE_UCHAR_ARRAY = 16;
		public const int COE_SHORT_ARRAY = 17;
		public const int COE_USHORT_ARRAY = 18;
		public const int COE_INT_ARRAY = 19;
		public const int COE_UINT_ARRAY = 20;
		public const int COE_LONG_ARRAY = 21;
		public const int COE_ULONG_ARRAY = 22;
		public const int COE_FLOAT_ARRAY = 23;
		public const int COE_DOUBLE_ARRAY = 24;
	}
}
