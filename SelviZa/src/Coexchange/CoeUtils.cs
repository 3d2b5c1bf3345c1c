/*
 * Binds the native CoE library's C functions through P/Invoke and adds managed wrappers for the
 * ones that hand back strings or arrays. The calls group by prefix: Coer reads objects from a file
 * through a reader handle, Coew writes them through a writer handle, Coeo builds and inspects
 * objects and their parameters, and Coep creates typed parameters and reads their values. Handles
 * are plain IntPtr values passed from one call to the next. Many native functions report status as
 * an int, which the wrappers compare against 1, the value of COE_SUCCESS. The wrappers copy native
 * strings and arrays into managed ones and leave the native memory alone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SelviZa.Coexchange
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CoeUtils
    {
        // Dll-Name
        public const string TelvevelCoe = "Coe2017.DLL";

        // return values
        public const int COE_SUCCESS = 1;
        /// <summary>
        /// The wrappers test only for 1, so any status other than 1, not just 0, is handled as
        /// failure.
        /// </summary>
        public const int COE_FAILURE = 0;
        
        // datatypes (not 100% identical to the actual CoE-version)
        public const int COE_NONE = 0;
        /// <summary>
        /// Each array code is its scalar code plus 13: COE_BOOL 1 pairs with COE_BOOL_ARRAY 14, and
        /// COE_DOUBLE 11 with COE_DOUBLE_ARRAY 24. String and object have no array code.
        /// </summary>
        public const int COE_BOOL = 1;
        public const int COE_CHAR = 2;
        public const int COE_UCHAR = 3;
        public const int COE_SHORT = 4;
        public const int COE_USHORT = 5;
        public const int COE_INT = 6;
        public const int COE_UINT = 7;
        /// <summary>
        /// The long codes travel through 32-bit int and uint in this class's signatures.
        /// </summary>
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

        /// <summary>
        /// Winapi selects the platform's default convention, stdcall on 32-bit Windows; every
        /// import below uses it through this constant.
        /// </summary>
        public const CallingConvention CCvt = CallingConvention.Winapi;

        /// <summary>
        /// The license name and version go out as ANSI strings. The data array is passed as a
        /// pointer to its first uint element, and SizeConst records 32 elements for it.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi)]
        public static extern int CoeInit(
            string lic_name,
            string lic_ver,
            [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U4,
            SizeConst = 32)] uint[] data);

        /// <summary>
        /// Private and typed IntPtr because a string return type would make the marshaller free the
        /// native buffer with CoTaskMemFree; the public CoecLastError below copies the text
        /// instead.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoecLastError")]
        private static extern IntPtr CoecLastErrorInternal();
        
        // reader
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Unicode, EntryPoint = "CoerOpenW")]
        public static extern IntPtr CoerOpen(string filename);

        /// <summary>
        /// The reader handle goes by reference, so the native side gets the address of the caller's
        /// variable and can overwrite it while closing.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoerClose")]
        public static extern int CoerClose(
            ref IntPtr ppRdr);

        /// <summary>
        /// Returns a status and writes the count to pCount; the count is uint, the same type as the
        /// pos argument of CoerReadObject.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoerGetObjectCount")]
        public static extern int CoerGetObjectCount(
            IntPtr pRdr,
            out uint pCount);

        /// <summary>
        /// Reads one object by position and returns its handle rather than a status code.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoerReadObject")]
        public static extern IntPtr CoerReadObject(
            IntPtr pRdr,
            uint pos);

        /// <summary>
        /// Counts only the objects carrying the given name, which is sent as ANSI.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoerGetNamedObjectCount")]
        public static extern int CoerGetNamedObjectCount(
            IntPtr pRdr,
            string name,
            out uint pCount);

        /// <summary>
        /// n defaults to 0 in C#, so a call with just the reader and a name passes 0.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoerReadNamedObject")]
        public static extern IntPtr CoerReadNamedObject(
            IntPtr pRdr,
            string name,
            uint n = 0);

        /// <summary>
        /// Unlike CoerReadObject it takes no position argument, only the reader handle.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoerReadObjectSequentially")]
        public static extern IntPtr CoerReadObjectSequentially(
            IntPtr pRdr);

        // writer
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Unicode, EntryPoint = "CoewOpenW")]
        public static extern IntPtr CoewOpen(string filename);

        /// <summary>
        /// Closes by reference, like CoerClose, so the caller's writer variable may be overwritten.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoewClose")]
        public static extern int CoewClose(
            ref IntPtr ppWrt);

        // pCount is the count of objects now inside the written file
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoewNextObjectPosition")]
        public static extern int CoewNextObjectPosition(
            IntPtr pWrt,
            out uint pCount);

        /// <summary>
        /// Writes an existing object handle, such as one from CoeoCreate, through the writer
        /// handle.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoewWriteObject")]
        public static extern int CoewWriteObject(
            IntPtr pWrt,
            IntPtr pObject);

        // object
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoCreate")]
        public static extern IntPtr CoeoCreate();

        /// <summary>
        /// Same as CoeoCreate but gives the new object an ANSI name.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoeoCreateNamed")]
        public static extern IntPtr CoeoCreateNamed(string name);

        /// <summary>
        /// CoeoRef takes the handle by value while CoeoUnRef takes it by reference, so only the
        /// release call can overwrite the caller's variable.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoRef")]
        public static extern int CoeoRef(
            IntPtr pObject);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoUnRef")]
        public static extern int CoeoUnRef(
            ref IntPtr ppObject);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoReset")]
        public static extern int CoeoReset(
            IntPtr pObject);

        /// <summary>
        /// Private and typed IntPtr for the same reason as CoecLastErrorInternal; CoeoGetName below
        /// does the copy.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoeoGetName")]
        private static extern IntPtr CoeoGetNameInternal(
            IntPtr pObject);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoeoSetName")]
        public static extern int CoeoSetName(
            IntPtr pObject,
            string name);

        /// <summary>
        /// Both calls attach a parameter handle to an object; what each does when the name is
        /// already present is decided on the native side.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoAddOrReplaceParam")]
        public static extern int CoeoAddOrReplaceParam(
            IntPtr pObject,
            IntPtr pParam);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoAddParam")]
        public static extern int CoeoAddParam(
            IntPtr pObject,
            IntPtr pParam);

        /// <summary>
        /// Parameters can be removed by name or by handle; the handle form takes it by reference,
        /// like the other release calls.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoeoDeleteNamedParam")]
        public static extern int CoeoDeleteNamedParam(
            IntPtr pObject,
            string name);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoDeleteParam")]
        public static extern int CoeoDeleteParam(
            IntPtr pObject,
            ref IntPtr ppParam);

        /// <summary>
        /// Count and position pair as on the reader side: a uint count from here, a uint pos for
        /// CoeoGetParam.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoGetParamCount")]
        public static extern int CoeoGetParamCount(
            IntPtr pObject,
            out uint pCount);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoeoGetParam")]
        public static extern IntPtr CoeoGetParam(
            IntPtr pObject,
            uint pos);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoeoGetNamedParamCount")]
        public static extern int CoeoGetNamedParamCount(
            IntPtr pObject,
            string name,
            out uint pCount);

        /// <summary>
        /// pos defaults to 0, so leaving it out passes 0.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoeoGetNamedParam")]
        public static extern IntPtr CoeoGetNamedParam(
            IntPtr pObject,
            string name,
            uint pos = 0);

        // parameter
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromBool")]
        public static extern IntPtr CoepCreateFromBool(
            string name,
            int val);
        /// <summary>
        /// CharSet.Ansi makes the char cross as one ANSI byte, so characters outside the current
        /// code page cannot pass unchanged.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromChar")]
        public static extern IntPtr CoepCreateFromChar(
            string name,
            char val);

        /// <summary>
        /// Unsigned char is carried as a managed byte.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUchar")]
        public static extern IntPtr CoepCreateFromUchar(
            string name,
            byte val);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromShort")]
        public static extern IntPtr CoepCreateFromShort(
            string name,
            short val);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUshort")]
        public static extern IntPtr CoepCreateFromUshort(
            string name,
            ushort val);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromInt")]
        public static extern IntPtr CoepCreateFromInt(
            string name,
            int val);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUint")]
        public static extern IntPtr CoepCreateFromUint(
            string name,
            uint val);

        /// <summary>
        /// The Long and Ulong creators take 32-bit int and uint, the same widths as the Int and
        /// Uint ones.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromLong")]
        public static extern IntPtr CoepCreateFromLong(
            string name,
            int val);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUlong")]
        public static extern IntPtr CoepCreateFromUlong(
            string name,
            uint val);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromFloat")]
        public static extern IntPtr CoepCreateFromFloat(
            string name,
            float val);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromDouble")]
        public static extern IntPtr CoepCreateFromDouble(
            string name,
            double val);

        /// <summary>
        /// Wraps an existing object handle, rather than a plain value, as the parameter's value.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromCoecObject")]
        public static extern IntPtr CoepCreateFromCoecObject(
            string name,
            IntPtr pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromString")]
        public static extern IntPtr CoepCreateFromString(
            string name,
            string p_val);

        /// <summary>
        /// Array creators take the element count separately as size; the ICollection wrappers below
        /// fill it from the array length. The char[] here goes out as ANSI bytes under
        /// CharSet.Ansi.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromCharArray")]
        public static extern IntPtr CoepCreateFromCharArray(
            string name,
            char[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUcharArray")]
        public static extern IntPtr CoepCreateFromUcharArray(
            string name,
            byte[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromShortArray")]
        public static extern IntPtr CoepCreateFromShortArray(
            string name,
            short[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUshortArray")]
        public static extern IntPtr CoepCreateFromUshortArray(
            string name,
            ushort[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromIntArray")]
        public static extern IntPtr CoepCreateFromIntArray(
            string name,
            int[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUintArray")]
        public static extern IntPtr CoepCreateFromUintArray(
            string name,
            uint[] pVal,
            uint size);

        /// <summary>
        /// The long array is passed as int[], 4 bytes per element.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromLongArray")]
        public static extern IntPtr CoepCreateFromLongArray(
            string name,
            int[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromUlongArray")]
        public static extern IntPtr CoepCreateFromUlongArray(
            string name,
            uint[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromFloatArray")]
        public static extern IntPtr CoepCreateFromFloatArray(
            string name,
            float[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepCreateFromDoubleArray")]
        public static extern IntPtr CoepCreateFromDoubleArray(
            string name,
            double[] pVal,
            uint size);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepRef")]
        public static extern int CoepRef(
            IntPtr pParam);

        /// <summary>
        /// Takes the parameter handle by reference, matching CoeoUnRef on the object side.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepUnRef")]
        public static extern int CoepUnRef(
            ref IntPtr ppParam);

        /// <summary>
        /// Private and typed IntPtr; CoepGetName below copies the text.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepGetName")]
        private static extern IntPtr CoepGetNameInternal(
            IntPtr pParam);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetType")]
        public static extern int CoepGetType(
            IntPtr pParam, 
            out int pType);

        /// <summary>
        /// The size comes back as uint, the same type the typed array getters write to pSize.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetArraySize")]
        public static extern int CoepGetArraySize(
            IntPtr pParam,
            out uint pSize);

        /// <summary>
        /// The bool value comes back as an int, matching the int argument of CoepCreateFromBool.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetBool")]
        public static extern int CoepGetBool(
            IntPtr pParam,
            out int pVal);

        /// <summary>
        /// Under CharSet.Ansi the returned byte is converted to a managed char.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepGetChar")]
        public static extern int CoepGetChar(
            IntPtr pParam,
            out char pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUchar")]
        public static extern int CoepGetUchar(
            IntPtr pParam,
            out byte pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetShort")]
        public static extern int CoepGetShort(
            IntPtr pParam,
            out short pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUshort")]
        public static extern int CoepGetUshort(
            IntPtr pParam,
            out ushort pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetInt")]
        public static extern int CoepGetInt(
            IntPtr pParam,
            out int pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUint")]
        public static extern int CoepGetUint(
            IntPtr pParam,
            out uint pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetLong")]
        public static extern int CoepGetLong(
            IntPtr pParam,
            out int pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUlong")]
        public static extern int CoepGetUlong(
            IntPtr pParam,
            out uint pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetFloat")]
        public static extern int CoepGetFloat(
            IntPtr pParam,
            out float pVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetDouble")]
        public static extern int CoepGetDouble(
            IntPtr pParam,
            out double pVal);

        /// <summary>
        /// Private and typed IntPtr so the marshaller does not free the native string;
        /// CoepGetString below copies it.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, CharSet = CharSet.Ansi, EntryPoint = "CoepGetString")]
        private static extern int CoepGetStringInternal(
            IntPtr pParam,
            out IntPtr ppVal);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetCoecObject")]
        public static extern int CoepGetCoecObject(
            IntPtr pParam,
            out IntPtr pVal);

        /// <summary>
        /// Array getters return a status, write the address of a native buffer to pVal and its
        /// element count to pSize; the unsafe wrappers below copy from that address. pVal is ref
        /// rather than out, so the caller's starting value is passed in as well.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetCharArray")]
        public static extern int CoepGetCharArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUcharArray")]
        public static extern int CoepGetUcharArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetShortArray")]
        public static extern int CoepGetShortArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUshortArray")]
        public static extern int CoepGetUshortArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetIntArray")]
        public static extern int CoepGetIntArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUintArray")]
        public static extern int CoepGetUintArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        /// <summary>
        /// As with the creators, the long getters use int for 32-bit elements.
        /// </summary>
        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetLongArray")]
        public static extern int CoepGetLongArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetUlongArray")]
        public static extern int CoepGetUlongArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetFloatArray")]
        public static extern int CoepGetFloatArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        [DllImport(CoeUtils.TelvevelCoe, CallingConvention = CCvt, EntryPoint = "CoepGetDoubleArray")]
        public static extern int CoepGetDoubleArray(
            IntPtr pParam,
            ref IntPtr pVal,
            out uint pSize);

        /// <summary>
        /// Returns null when the native side hands back a null pointer; otherwise copies the
        /// zero-terminated ANSI text into a new managed string.
        /// </summary>
        public static string CoecLastError()
        {
            IntPtr unmanagedString = CoecLastErrorInternal();
            if (unmanagedString != IntPtr.Zero)
            {
                string managedString = Marshal.PtrToStringAnsi(unmanagedString);
                return managedString;
            }
            return null;
        }

        /// <summary>
        /// Same null-or-copy conversion as CoecLastError, applied to an object's name.
        /// </summary>
        public static string CoeoGetName(IntPtr pObject)
        {
            IntPtr unmanagedString = CoeoGetNameInternal(pObject);
            if (unmanagedString != IntPtr.Zero)
            {
                string managedString = Marshal.PtrToStringAnsi(unmanagedString);
                return managedString;
            }
            return null;
        }

        /// <summary>
        /// Maps true to 1 and false to 0 for the int-based import; because this overload takes
        /// bool, a call with a bool argument binds here rather than to the extern.
        /// </summary>
        public static IntPtr CoepCreateFromBool(string name, bool val)
        {
            return CoepCreateFromBool(name, val ? 1 : 0);
        }

        /// <summary>
        /// Copies any collection into a new int array so the import gets contiguous memory, with
        /// size taken from its length: a list holding 4, 5 and 6 becomes a 3-element array and size
        /// 3. An empty collection gives a zero-length array and size 0; a null one throws
        /// NullReferenceException at Count. A plain int[] with no size argument also binds here,
        /// since arrays implement ICollection&lt;int&gt;.
        /// </summary>
        public static IntPtr CoepCreateFromIntArray(string name, ICollection<int> pArray)
        {
            int[] nativeArray = new int[pArray.Count];
            pArray.CopyTo(nativeArray, 0);
            return CoepCreateFromIntArray(name, nativeArray, (uint)nativeArray.Length);
        }

        /// <summary>
        /// Same copy-then-pass steps as the int version, for uint.
        /// </summary>
        public static IntPtr CoepCreateFromUintArray(string name, ICollection<uint> pArray)
        {
            uint[] nativeArray = new uint[pArray.Count];
            pArray.CopyTo(nativeArray, 0);
            return CoepCreateFromUintArray(name, nativeArray, (uint)nativeArray.Length);
        }

        /// <summary>
        /// Same copy-then-pass steps as the int version, for float.
        /// </summary>
        public static IntPtr CoepCreateFromFloatArray(string name, ICollection<float> pArray)
        {
            float[] nativeArray = new float[pArray.Count];
            pArray.CopyTo(nativeArray, 0);
            return CoepCreateFromFloatArray(name, nativeArray, (uint)nativeArray.Length);
        }

        /// <summary>
        /// Same copy-then-pass steps as the int version, for double.
        /// </summary>
        public static IntPtr CoepCreateFromDoubleArray(string name, ICollection<double> pArray)
        {
            double[] nativeArray = new double[pArray.Count];
            pArray.CopyTo(nativeArray, 0);
            return CoepCreateFromDoubleArray(name, nativeArray, (uint)nativeArray.Length);
        }

        /// <summary>
        /// Same null-or-copy conversion as CoeoGetName, but the handle passed here is a
        /// parameter's, despite the argument name pObject.
        /// </summary>
        public static string CoepGetName(IntPtr pObject)
        {
            IntPtr unmanagedString = CoepGetNameInternal(pObject);
            if (unmanagedString != IntPtr.Zero)
            {
                string managedString = Marshal.PtrToStringAnsi(unmanagedString);
                return managedString;
            }
            return null;
        }

        /// <summary>
        /// Returns the native status unchanged; only status 1 leads to a copy, and any other status
        /// leaves pVal null.
        /// </summary>
        public static int CoepGetString(IntPtr pParam, out string pVal)
        {
            IntPtr unmanagedStr;
            int success = CoepGetStringInternal(pParam, out unmanagedStr);
            if (success == 1)
            {
                // If status is 1 but the pointer is null, PtrToStringAnsi returns null, so pVal
                // can be null even on success.
                string managedString = Marshal.PtrToStringAnsi(unmanagedStr);
                pVal = managedString;
            }
            else
            {
                pVal = null;
            }
            return success;
        }

        /// <summary>
        /// Each element is read as one ANSI byte from the native buffer and widened to a managed char.
        /// </summary>
        public unsafe static int CoepGetCharArray(IntPtr pParam, out char[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            // Returns only 1 or 0: any native status other than 1 is reported as 0 together with a
            // null array.
            if (1 == CoepGetCharArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new char[count];
                // The native buffer is neither freed nor kept here; only the managed copy leaves
                // the method.
                byte* unmanagedArrayPtr = (byte*)unmanagedArray;
                // A count of 0 gives an empty array without reading the pointer at all.
                for (int i = 0; i < count; i++)
                    pArray[i] = (char)unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Same steps as CoepGetCharArray, but the bytes are copied as they are, with no widening.
        /// </summary>
        public unsafe static int CoepGetUcharArray(IntPtr pParam, out byte[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetUcharArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new byte[count];
                byte* unmanagedArrayPtr = (byte*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Reading through a short pointer puts element i at 2*i bytes past the start, so a count
        /// of 3 covers 6 bytes. A non-1 status again becomes 0 with a null array.
        /// </summary>
        public unsafe static int CoepGetShortArray(IntPtr pParam, out short[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetShortArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new short[count];
                short* unmanagedArrayPtr = (short*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Same steps as the short version, with unsigned 2-byte elements.
        /// </summary>
        public unsafe static int CoepGetUshortArray(IntPtr pParam, out ushort[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetUshortArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new ushort[count];
                ushort* unmanagedArrayPtr = (ushort*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Elements are 4 bytes through the int pointer; a count of 5 reads 20 bytes.
        /// </summary>
        public unsafe static int CoepGetIntArray(IntPtr pParam, out int[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetIntArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new int[count];
                int* unmanagedArrayPtr = (int*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Same steps as the int version, reading unsigned 4-byte elements.
        /// </summary>
        public unsafe static int CoepGetUintArray(IntPtr pParam, out uint[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetUintArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new uint[count];
                uint* unmanagedArrayPtr = (uint*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// The native long array is read through an int pointer, 4 bytes per element, the same
        /// width the creator side uses.
        /// </summary>
        public unsafe static int CoepGetLongArray(IntPtr pParam, out int[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetLongArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new int[count];
                int* unmanagedArrayPtr = (int*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Same as the long version, with unsigned 4-byte elements.
        /// </summary>
        public unsafe static int CoepGetUlongArray(IntPtr pParam, out uint[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetUlongArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new uint[count];
                uint* unmanagedArrayPtr = (uint*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Floats are 4 bytes each, so a count of 5 again covers 20 bytes.
        /// </summary>
        public unsafe static int CoepGetFloatArray(IntPtr pParam, out float[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetFloatArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new float[count];
                float* unmanagedArrayPtr = (float*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }

        /// <summary>
        /// Doubles are 8 bytes each; a count of 2 reads 16 bytes from the native buffer.
        /// </summary>
        public unsafe static int CoepGetDoubleArray(IntPtr pParam, out double[] pArray)
        {
            IntPtr unmanagedArray = new IntPtr();
            uint count;
            if (1 == CoepGetDoubleArray(pParam, ref unmanagedArray, out count))
            {
                pArray = new double[count];
                double* unmanagedArrayPtr = (double*)unmanagedArray;
                for (int i = 0; i < count; i++)
                    pArray[i] = unmanagedArrayPtr[i];
                return 1;
            }
            else
            {
                pArray = null;
                return 0;
            }
        }
    }
}
