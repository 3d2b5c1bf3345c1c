/*
 * Prints a tree of coe objects as indented text, reading everything through handle-based CoeUtils
 * accessors. PrintCoeFile opens a reader, reads each object by index, prints it and releases it.
 * PrintObject prints the object's name and hands each parameter to PrintParam, which switches on
 * the parameter's type code and calls back into PrintObject for nested objects. Every piece of
 * output goes through printf, which always writes to the console and also appends to the static
 * _BuildString whenever it is set. The two string-returning methods set that builder first and
 * read it back after printing, so every caller shares the one builder.
 */
using System;
using System.Text;
using System.Reflection;
using System.Diagnostics.CodeAnalysis;

namespace SelviZa.Coexchange
{
	//************************************************************************************************
	//************************************************************************************************
	// Class to print coexchange files

	/// <summary>
	/// Utility to print contents of coe file
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	[SuppressMessage("CodeQuality", "IDE0079:Remove unnecessary suppression")]
	[SuppressMessage("CodeQuality", "IDE0060:Remove unused parameter", Justification = "Method signatures must match those in the CPP code")]
	public static class CoePrint
	{
		// print maximum list for array types
		private const int MAXPRINTLIST = 400;

		// maximum level of structures allowed for output to avoid infinite recursion loop
		private const int MAXLEVEL = 15;

		/// <summary>
		/// Indexed directly by the bool value read from the parameter: 0 gives "false" and 1 gives
		/// "true".
		/// </summary>
		private static readonly string[] BoolVal = new[] { "false", "true" };

		// string builder for output
		private static StringBuilder _BuildString = null;

		//************************************************************************************************
		// Static utilty functions

		private static string Indent(uint level)
		{
			// Two spaces per level, so level 3 gives six spaces; nested arrays wrap their lines at
			// level + 1.
			return new String(' ', 2 * (int)level);
		}

		/// <summary>
		/// For a positive char the code is written as uppercase hex, so 'A' (65) prints as "41".
		/// </summary>
		private static string CharVal(char val)
		{
			// returning format like C printf with %x in case char is signed
			return (val > 0) ? $"{(int)val:X}" : $"-{-val:x}";
		}

		/// <summary>
		/// Uppercase hex with no padding, so 255 prints "FF" and 7 prints "7".
		/// </summary>
		private static string UcharVal(byte val)
		{
			return $"{(int)val:X}";
		}

		/// <summary>
		/// Build output string for printed coe
		/// </summary>
		public static void printf(string format, params object[] args)
		{
			// The same format and arguments go to both targets, so text captured in the builder
			// matches what appears on the console.
			if (_BuildString != null)
				_BuildString.AppendFormat(format, args);

			System.Console.Write(format, args);
		}

		//************************************************************************************************

		/// <summary>
		/// Function to print and element of coe file recursively entire tree of nested coe files 
		/// </summary>
		public static void PrintCoecObject(IntPtr pObj, uint pos, int verbose)
		{
			// Writes an index header such as "\n3) " and then prints the object at level 0, with
			// verbose passed through unchanged.
			printf("\n{0}) ", pos);
			PrintObject(pObj, 0, verbose);
		}

		/// <summary>
		/// Function to print contents of a coec object
		/// </summary>
		public static void PrintObject(IntPtr pObj, uint level, int verbose)
		{
			// Depth guard: any level above 15 prints nothing at all, so deeper objects drop out of
			// the output silently.
			if (pObj == IntPtr.Zero)
				return;
			if (level > MAXLEVEL)
				return;
			printf("{0}\n", CoeUtils.CoeoGetName(pObj));
			// The count comes back as an out value and the call's return value is ignored.
			// Parameters are printed one level deeper than their owning object.
			CoeUtils.CoeoGetParamCount(pObj, out var count);
			for (var i = 0U; i < count; i++)
			{
				var param = CoeUtils.CoeoGetParam(pObj, i);
				PrintParam(param, level + 1, verbose);
			}
		}

		/// <summary>
		/// Function to print contents of parameter
		/// </summary>
		public static void PrintParam(IntPtr pParam, uint level, int verbose)
		{
			var ret = 0;
			var pObj = IntPtr.Zero;

			if (pParam == IntPtr.Zero)
				return;
			// The type code picks the case in the switch below; "name : " is printed first with
			// the indent for this level.
			CoeUtils.CoepGetType(pParam, out var type);

			printf("{0}{1} : ", Indent(level), CoeUtils.CoepGetName(pParam));
			switch (type)
			{
			case CoeType.COE_BOOL:
				// In each scalar case the type label is always printed, but the value and the
				// newline appear only when verbose is nonzero. With verbose at 0 the next output
				// therefore continues on the same line.
				ret = CoeUtils.CoepGetBool(pParam, out var ibool);
				printf("bool");
				if (verbose != 0) printf(" = {0}\n", BoolVal[ibool]);
				break;
			case CoeType.COE_CHAR:
				ret = CoeUtils.CoepGetChar(pParam, out var ichar);
				printf("char");
				if (verbose != 0) printf(" = {0}\n", CharVal(ichar));
				break;
			case CoeType.COE_UCHAR:
				ret = CoeUtils.CoepGetUchar(pParam, out var iuchar);
				printf("uchar");
				if (verbose != 0) printf(" = {0}\n", UcharVal(iuchar));
				break;
			case CoeType.COE_SHORT:
				ret = CoeUtils.CoepGetShort(pParam, out var ishort);
				printf("short");
				if (verbose != 0) printf(" = {0}\n", ishort);
				break;
			case CoeType.COE_USHORT:
				ret = CoeUtils.CoepGetUshort(pParam, out var iushort);
				printf("ushort");
				if (verbose != 0) printf(" = {0}\n", iushort);
				break;
			case CoeType.COE_INT:
				ret = CoeUtils.CoepGetInt(pParam, out var iint);
				printf("int");
				if (verbose != 0) printf(" = {0}\n", iint);
				break;
			case CoeType.COE_UINT:
				ret = CoeUtils.CoepGetUint(pParam, out var iuint);
				printf("uint");
				if (verbose != 0) printf(" = {0}\n", iuint);
				break;
			case CoeType.COE_LONG:
				ret = CoeUtils.CoepGetLong(pParam, out var ilong);
				printf("long");
				if (verbose != 0) printf(" = {0}\n", ilong);
				break;
			case CoeType.COE_ULONG:
				ret = CoeUtils.CoepGetUlong(pParam, out var iulong);
				printf("ulong");
				if (verbose != 0) printf(" = {0}\n", iulong);
				break;
			case CoeType.COE_FLOAT:
				ret = CoeUtils.CoepGetFloat(pParam, out var ifloat);
				printf("float");
				// f5 gives five decimals, so 3.14159265 prints as "3.14159".
				if (verbose != 0) printf(" = {0:f5}\n", ifloat);
				break;
			case CoeType.COE_DOUBLE:
				ret = CoeUtils.CoepGetDouble(pParam, out var idouble);
				printf("double");
				if (verbose != 0) printf(" = {0:f5}\n", idouble);
				break;
			case CoeType.COE_STRING:
				ret = CoeUtils.CoepGetString(pParam, out var istring);
				printf("string");
				if (verbose != 0)
					printf(" = [{0}]\n", istring);
				break;
			case CoeType.COE_OBJECT:
				// When the fetch fails the method returns right after "name : ". Otherwise the
				// nested object is printed at this same level. Its name lands on the parameter's
				// line and its own parameters go to level + 1, so each level of nesting adds one
				// to the level that MAXLEVEL bounds.
				ret = CoeUtils.CoepGetCoecObject(pParam, out pObj);
				if (ret == 0)
					return;
				PrintObject(pObj, level, verbose);
				break;
			// Nothing is printed after "name : " here, not even a newline.
			case CoeType.COE_BOOL_ARRAY:
				// not handled by CPP version
				break;
			case CoeType.COE_CHAR_ARRAY:
				ret = CoeUtils.CoepGetCharArray(pParam, out var ichrArray);
				// A failed fetch counts as an empty array, so the out array is never indexed when
				// ret is 0.
				var nchr = ret != 0 ? ichrArray.Length : 0;
				printf("char[{0}]", nchr);
				if (verbose != 0)
				{
					// Arrays with fewer than 10 elements stay on the header line. Longer ones
					// start on a new line indented at level + 1.
					if (nchr < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					// Only the first MAXPRINTLIST (400) elements are printed. The count is clamped
					// here only in verbose mode.
					nchr = (nchr > MAXPRINTLIST) ? MAXPRINTLIST : nchr;
					for (var i = 0; i < nchr; i++)
					{
						printf("{0} ", CharVal(ichrArray[i]));
						if (i + 1 < nchr)
						{
							// Breaks the line after every 20th element unless it is the last one,
							// so 45 elements print in lines of 20, 20 and 5 with no trailing blank
							// line.
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				// The check uses the possibly clamped count. An array of exactly 400 elements, in
				// either mode, also ends with "...".
				if (nchr == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_UCHAR_ARRAY:
				ret = CoeUtils.CoepGetUcharArray(pParam, out var iucharArray);
				var nuchar = ret != 0 ? iucharArray.Length : 0;
				printf("uchar[{0}]", nuchar);
				if (verbose != 0)
				{
					if (nuchar < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nuchar = (nuchar > MAXPRINTLIST) ? MAXPRINTLIST : nuchar;
					for (var i = 0; i < nuchar; i++)
					{
						printf("{0} ", UcharVal(iucharArray[i]));
						if (i + 1 < nuchar)
						{
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nuchar == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_SHORT_ARRAY:
				ret = CoeUtils.CoepGetShortArray(pParam, out var ishortArray);
				var nshort = ret != 0 ? ishortArray.Length : 0;
				printf("short[{0}]", nshort);
				if (verbose != 0)
				{
					if (nshort < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nshort = (nshort > MAXPRINTLIST) ? MAXPRINTLIST : nshort;
					for (var i = 0; i < nshort; i++)
					{
						printf("{0} ", ishortArray[i]);
						if (i + 1 < nshort)
						{
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nshort == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_USHORT_ARRAY:
				ret = CoeUtils.CoepGetUshortArray(pParam, out var iushortArray);
				var nushort = ret != 0 ? iushortArray.Length : 0;
				printf("ushort[{0}]", nushort);
				if (verbose != 0)
				{
					if (nushort < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nushort = (nushort > MAXPRINTLIST) ? MAXPRINTLIST : nushort;
					for (var i = 0; i < nushort; i++)
					{
						printf("{0} ", iushortArray[i]);
						if (i + 1 < nushort)
						{
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nushort == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_INT_ARRAY:
				ret = CoeUtils.CoepGetIntArray(pParam, out var iintArray);
				var nint = ret != 0 ? iintArray.Length : 0;
				printf("int[{0}]", nint);
				if (verbose != 0)
				{
					if (nint < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nint = (nint > MAXPRINTLIST) ? MAXPRINTLIST : nint;
					for (var i = 0; i < nint; i++)
					{
						printf("{0} ", iintArray[i]);
						if (i + 1 < nint)
						{
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nint == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_UINT_ARRAY:
				ret = CoeUtils.CoepGetUintArray(pParam, out var iuintArray);
				var nuint = ret != 0 ? iuintArray.Length : 0;
				printf("uint[{0}]", nuint);
				if (verbose != 0)
				{
					if (nuint < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nuint = (nuint > MAXPRINTLIST) ? MAXPRINTLIST : nuint;
					for (var i = 0; i < nuint; i++)
					{
						printf("{0} ", iuintArray[i]);
						if (i + 1 < nuint)
						{
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nuint == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_LONG_ARRAY:
				ret = CoeUtils.CoepGetLongArray(pParam, out var ilongArray);
				var nlong = ret != 0 ? ilongArray.Length : 0;
				printf("long[{0}]", nlong);
				if (verbose != 0)
				{
					if (nlong < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nlong = (nlong > MAXPRINTLIST) ? MAXPRINTLIST : nlong;
					for (var i = 0; i < nlong; i++)
					{
						printf("{0} ", ilongArray[i]);
						if (i + 1 < nlong)
						{
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nlong == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_ULONG_ARRAY:
				ret = CoeUtils.CoepGetUlongArray(pParam, out var iulongArray);
				var nulong = ret != 0 ? iulongArray.Length : 0;
				printf("ulong[{0}]", nulong);
				if (verbose != 0)
				{
					if (nulong < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nulong = (nulong > MAXPRINTLIST) ? MAXPRINTLIST : nulong;
					for (var i = 0; i < nulong; i++)
					{
						printf("{0} ", iulongArray[i]);
						if (i + 1 < nulong)
						{
							if ((i + 1) % 20 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nulong == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_FLOAT_ARRAY:
				ret = CoeUtils.CoepGetFloatArray(pParam, out var ifloatArray);
				var nfloat = ret != 0 ? ifloatArray.Length : 0;
				printf("float[{0}]", nfloat);
				if (verbose != 0)
				{
					if (nfloat < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					nfloat = (nfloat > MAXPRINTLIST) ? MAXPRINTLIST : nfloat;
					for (var i = 0; i < nfloat; i++)
					{
						// Float and double arrays use four decimals and wrap every 10 elements
						// rather than 20, so 25 values print in lines of 10, 10 and 5.
						printf("{0:f4} ", ifloatArray[i]);
						if (i + 1 < nfloat)
						{
							if ((i + 1) % 10 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (nfloat == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			case CoeType.COE_DOUBLE_ARRAY:
				ret = CoeUtils.CoepGetDoubleArray(pParam, out var idoubleArray);
				var ndouble = ret != 0 ? idoubleArray.Length : 0;
				printf("double[{0}]", ndouble);
				if (verbose != 0)
				{
					if (ndouble < 10) printf(" = ");
					else printf(" = \n{0}", Indent(level + 1));
					ndouble = (ndouble > MAXPRINTLIST) ? MAXPRINTLIST : ndouble;
					for (var i = 0; i < ndouble; i++)
					{
						printf("{0:f4} ", idoubleArray[i]);
						if (i + 1 < ndouble)
						{
							if ((i + 1) % 10 == 0)
								printf("\n{0}", Indent(level + 1));
						}
					}
				}

				if (ndouble == MAXPRINTLIST) printf("...\n");
				else printf("\n");
				break;
			default:
				// Type codes that no case matches print a marker instead of a value, so the line
				// still ends.
				printf("*error*\n");
				break;
			}
		}

		/// <summary>
		/// Functin to print contents of coec file
		/// </summary>
		public static void PrintCoeFile(string filename)
		{
			// Console version: objects that fail to read are skipped but keep their index, and
			// each printed object gets an "i) " header and verbose output.
			var pCoer = CoeUtils.CoerOpen(filename);
			if (pCoer != IntPtr.Zero)
			{
				CoeUtils.CoerGetObjectCount(pCoer, out var count);
				for (var i = 0U; i < count; ++i)
				{
					var pObj = CoeUtils.CoerReadObject(pCoer, i);
					if (pObj == IntPtr.Zero)
						continue;
					printf("\n{0}) ", i);
					PrintObject(pObj, 0, 1);
					// Each object read from the reader is passed to CoeoUnRef once printing is
					// done, before the next index is read.
					CoeUtils.CoeoUnRef(ref pObj);
				}

				// The reader is closed only on this success path, after all objects have been
				// handled.
				CoeUtils.CoerClose(ref pCoer);
			}
			else
			{
				// This message goes to the console, and to the builder if one is currently set.
				printf("Fail to open COE file {0}\n", filename);
			}
		}

		//************************************************************************************************

		/// <summary>
		/// Function to print entire coec to a string for text output
		/// </summary>
		public static string CoeObjectToString(IntPtr pObj)
		{
			// A null handle returns an empty string and produces no console output.
			if (pObj == IntPtr.Zero)
				return "";
			try
			{
				// The builder must be installed before printing so printf captures the text. The
				// finally block clears it even if printing throws, so later printf calls write
				// only to the console.
				_BuildString = new StringBuilder(4096);
				PrintObject(pObj, 0, 1);
				return _BuildString.ToString();
			}
			finally
			{
				_BuildString = null;
			}
		}

		/// <summary>
		/// Function to print contents of coec file for XML output, suppresses reading any proprietary header information
		/// </summary>
		public static string PrintCoeFile(string prefix, string filename, bool suppressHeader)
		{
			// If the file fails to open, the failure text is returned rather than printed, and the
			// builder is left untouched.
			var pCoer = CoeUtils.CoerOpen(filename);
			if (pCoer == IntPtr.Zero) return $"Fail to open COE file {filename}\n";
			_BuildString = new StringBuilder(4096);

			try
			{
				CoeUtils.CoerGetObjectCount(pCoer, out var count);
				for (var i = 0U; i < count; ++i)
				{
					var pObj = CoeUtils.CoerReadObject(pCoer, i);
					if (pObj == IntPtr.Zero)
						continue;

					if (suppressHeader)
					{
						var name = CoeUtils.CoeoGetName(pObj);
						// Each Compare checks only the first N characters, which makes these
						// prefix tests. "HeaderInfo" and "Layers" are skipped, but "Head" is not,
						// because it is shorter than "Header" and so compares unequal.
						if (string.Compare(name, 0, "Header", 0, 6) == 0 ||
							string.Compare(name, 0, "Layer", 0, 5) == 0 ||
							string.Compare(name, 0, "ModelSpace", 0, 10) == 0)
						{
							// Skipped objects are still released before moving on, just like
							// printed ones.
							CoeUtils.CoeoUnRef(ref pObj);
							continue;
						}
					}

					// The prefix is printed before each object instead of the "i) " index header
					// used by the console overload. Like all output here, it is also echoed to the
					// console.
					if (prefix != null) printf(prefix);
					PrintObject(pObj, 0, 1);
					CoeUtils.CoeoUnRef(ref pObj);
				}

				CoeUtils.CoerClose(ref pCoer);
				// The returned text holds every object printed since the builder was created just
				// above.
				return _BuildString.ToString();
			}
			catch (Exception)
			{
				// Any exception while reading or printing closes the reader and returns a failure
				// message in place of the partial text.
				CoeUtils.CoerClose(ref pCoer);
				return $"Fail to process COE file {filename}\n";
			}
		}
	}

	//************************************************************************************************
	//************************************************************************************************
	// definition of COEC types in C#

	/// <summary>
	/// Definition of COEC type enumeration 
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class CoeType
	{
		/// <summary>
		/// Type codes compared with CoepGetType's result in PrintParam's switch. Scalars run from 1
		/// to 13 and arrays from 14 to 24. Each array code is its scalar code plus 13 for bool
		/// through double, so COE_INT (6) pairs with COE_INT_ARRAY (19), and string and object have
		/// no array code.
		/// </summary>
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
