/*
 * Exposes entry points of a native library as static P/Invoke declarations and wraps the awkward
 * ones in managed helpers. Raw entries whose names end in an underscore either return pointers to
 * text or take a va_list address. The matching wrappers copy that text into managed strings, or
 * pack params arguments into a native list first. Text crosses the boundary as UTF-16:
 * 512-character StringBuilder buffers receive output, returned pointers are read up to their zero
 * terminator, and helpers convert between strings and zero-terminated ushort arrays, including
 * lists of strings separated by zeros and closed by an empty entry. Other helpers read bool, int
 * or string values out of 8-byte slots of a DCB_Data record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;

namespace SelviZa.CloudWorx
{
    public class CwUtil
    {

#region  ClodWorx Exported Functions
        /// <summary>
        /// All string parameters in this region are declared with CharSet.Unicode, so strings
        /// travel as UTF-16; entries without a CallingConvention use the platform default.
        /// </summary>
        [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CwPrintf(string format);

        /// <summary>
        /// Raw form taking only a resource id; the CwRscPrintf overload below calls it when no
        /// arguments are given and otherwise uses the V variant.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwRscPrintf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CwRscPrintf_(int rscID);

        /// <summary>
        /// ap must point to an argument block in the native va_list layout; CwRscPrintf builds one
        /// from a VaList.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwRscPrintfV", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int CwRscPrintfV_(int rscID, IntPtr ap);

        [DllImport("CwControls.2022.dll", EntryPoint = "dlg_printf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int dlg_Printf(IntPtr parentWnd, int eType, string title, string message);

        /// <summary>
        /// Raw form used by dlg_rscPrintf when it has no extra arguments.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "dlg_rscPrintf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int dlg_rscPrintf_(IntPtr parentWnd, int eType, string title, int rscID);

        [DllImport("CwControls.2022.dll", EntryPoint = "dlg_rscPrintfV", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int dlg_rscPrintfV_(IntPtr parentWnd, int eType, string title, int rscID, IntPtr ap);

        [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ccprintf(string format);

        [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int ccprintf2(string format);

        /// <summary>
        /// Fills both buffers, so callers must give them enough capacity; the wrapper below gives
        /// each one 512 characters.
        /// </summary>
        [DllImport("CwControls.2022.dll", CharSet = CharSet.Unicode)]
        public static extern int CwGetLogFileNames(StringBuilder currfn, StringBuilder prevfn);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwLogCommand", CharSet = CharSet.Unicode)]
        public static extern int LogCommand(int prefix, string command);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwLogTimeMessage", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LogTimeMessage(string format);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwLogPrintf", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LogPrintf(string format);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwLogPrintf2", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int LogPrintf2(string format);

        // Culture Ids
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetCultureId")]
        public static extern int GetCultureId();

        // Path string
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetApplicationPath", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetApplicationPath_();

        /// <summary>
        /// Returns a pointer to native UTF-16 text rather than a string; GetCurrentTimeString
        /// copies it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetCurrentTimeString", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetCurrentTimeString_(); 

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetCurrentDateString", CharSet = CharSet.Unicode)]
        public static extern IntPtr GetCurrentDateString_();

        /// <summary>
        /// The returned pointer is an opaque handle that TimeGetLapse, TimeGetLapseStr and TimeEnd
        /// take back.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeStart")]
        public static extern IntPtr TimeStart();

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeGetLapse")]
        public static extern double TimeGetLapse(IntPtr ptime);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeGetLapseStr", CharSet = CharSet.Unicode)]
        public static extern IntPtr TimeGetLapseStr_(IntPtr ptime, int format);

        /// <summary>
        /// Takes the handle by reference so the native side can update the caller's variable.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_TimeEnd")]
        public static extern int TimeEnd(ref IntPtr ptime);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_Sleep")]
        public static extern int Sleep(int millisec);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetTempFileName", CharSet = CharSet.Unicode)]
        public static extern int GetTempFileName(string path, string prefix, StringBuilder fn);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetTempPath", CharSet = CharSet.Unicode)]
        public static extern int GetTempPath(StringBuilder fn, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_DeleteFile", CharSet = CharSet.Unicode)]
        public static extern int DeleteFile(string fn);

        /// <summary>
        /// inIsDir and refIsDir are passed as ints; the wrapper below forwards them unchanged with
        /// a 512-character output buffer.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_GetRelativePath", CharSet = CharSet.Unicode)]
        public static extern int GetRelativePath(string inPath, int inIsDir, string refPath, int refIsDir, StringBuilder outPath, int maxlen);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_SetWaitCursor")]
        public static extern int SetWaitCursor(int setp);

        /// <summary>
        /// Memory from here is native, not managed; StringArrayToIntPtrArray fills blocks taken
        /// from it, and FreeMem takes the pointer by reference.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_AllocMem")]
        public static extern IntPtr AllocMem(int size);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_FreeMem")]
        public static extern void FreeMem(ref IntPtr pMemory);

        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_RepeatInformation", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern int RepeatInformation(string dotcontrol, string format);

        /// <summary>
        /// path is marshalled both in and out, so one buffer carries the starting path and receives
        /// the chosen one.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_SelectFile", CharSet = CharSet.Unicode)]
        public static extern int SelectFile(string title, string filter, string ext,
            [In, Out] StringBuilder path, bool forSave, bool mustExist);

        /// <summary>
        /// Returns a pointer to native text for a resource id; RscGetString copies it.
        /// </summary>
        [DllImport("CwControls.2022.dll", EntryPoint = "CwUtil_RscGetString", CharSet = CharSet.Unicode)]
        public static extern IntPtr _RscGetString(int id);
#endregion

        /// <summary>
        /// Builds a native argument list only when there are arguments; a null or empty array goes
        /// to the plain entry point instead. Example: CwRscPrintf(5) calls CwRscPrintf_(5), while
        /// CwRscPrintf(5, 3, "x") builds a VaList holding two values.
        /// </summary>
        public static int CwRscPrintf(int rscID, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return (CwRscPrintf_(rscID));
            }

            // Disposal waits until the native call returns, because the address from
            // AddrOfPinnedObject is passed into that call.
            using (VaList va = new VaList(true, args))  // C++ implementation, va_list
            {
                return (CwRscPrintfV_(rscID, va.AddrOfPinnedObject()));
            }
        }

        /// <summary>
        /// Same dispatch as CwRscPrintf, with the parent window, type and title passed unchanged to
        /// whichever native form is chosen.
        /// </summary>
        public static int dlg_rscPrintf(IntPtr parentWnd, int eType, string title, int rscID, params object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return (dlg_rscPrintf_(parentWnd, eType, title, rscID));
            }

            using (VaList va = new VaList(true, args))  // C++ implementation, va_list
            {
                return (dlg_rscPrintfV_(parentWnd, eType, title, rscID, va.AddrOfPinnedObject()));
            }
        }

        /// <summary>
        /// Both names are copied out of their 512-character buffers after the call, whatever rc is.
        /// </summary>
        public static int CwGetLogFileNames(out string currFn, out string prevFn)
        {
            StringBuilder cfn = new StringBuilder(512);
            StringBuilder pfn = new StringBuilder(512);
            int rc = CwGetLogFileNames(cfn, pfn);
            currFn = cfn.ToString();
            prevFn = pfn.ToString();
            return rc;
        }

        /// <summary>
        /// Copies the zero-terminated UTF-16 text at the returned pointer into a new managed
        /// string; the native memory is not released here.
        /// </summary>
        public static string GetApplicationPath()
        {
            IntPtr pStr = GetApplicationPath_();
            unsafe
            {
                char* named = (char*)pStr.ToPointer();
                return new string(named);
            }
        }
        /// <summary>
        /// Same pointer-to-string copy as GetApplicationPath.
        /// </summary>
        public static string GetCurrentTimeString()
        {
            IntPtr pStr = GetCurrentTimeString_(); 
            unsafe
            {
                char* named = (char*)pStr.ToPointer();
                return new string(named);
            }
        }
        public static string GetCurrentDateString()
        {
            IntPtr pStr = GetCurrentDateString_();
            unsafe
            {
                char* named = (char*)pStr.ToPointer();
                return new string(named);
            }
        }

        /// <summary>
        /// format is passed through unchanged; the elapsed time for the ptime handle comes back as
        /// native text, which is copied.
        /// </summary>
        public static string TimeGetLapseStr(IntPtr ptime, int format)
        {
            IntPtr pStr = TimeGetLapseStr_(ptime, format);
            unsafe
            {
                char* named = (char*)pStr.ToPointer();
                return new string(named);
            }
        }

        /// <summary>
        /// The native return code is dropped and only the buffer's text is returned, so a buffer
        /// the call leaves unfilled gives an empty string.
        /// </summary>
        public static string GetTempFileName(string path, string prefix)
        {
            StringBuilder  fn = new StringBuilder(512);
            GetTempFileName(path, prefix, fn);
            return fn.ToString();
        }

        /// <summary>
        /// Capacity and maxlen are both 512, so the native side is told the same limit the buffer
        /// holds.
        /// </summary>
        public static string GetTempPath()
        {
            StringBuilder fn = new StringBuilder(512);
            GetTempPath(fn, 512);
            return fn.ToString();
        }

        public static string GetRelativePath(string inPath, int inIsDir, string refPath, int refIsDir)
        {
            StringBuilder fn = new StringBuilder(512);
            GetRelativePath(inPath, inIsDir, refPath, refIsDir, fn, 512);
            return fn.ToString();
        }

        /// <summary>
        /// A non-empty path is placed in the buffer as its starting content. Whatever the buffer
        /// holds afterwards replaces path, even when rc reports failure.
        /// </summary>
        public static int SelectFile(string title, string filter, string ext,
             ref string path, bool forSave, bool mustExist)
        {
              StringBuilder fn = new StringBuilder(512);
              if (path.Length > 0)
                   fn.Append(path);
              int rc = SelectFile(title, filter, ext, fn, forSave, mustExist);
              path = fn.ToString();
              return rc;
        }

        public static string RscGetString(int id)
        {
            IntPtr pStr = _RscGetString(id);
            unsafe
            {
                char* named = (char*)pStr.ToPointer();
                return new string(named);
            }
        }

        /// <summary>
        /// Resolves title and filter from resource ids to text, then calls the StringBuilder extern
        /// directly, so the caller's buffer is passed as given.
        /// </summary>
        public static int SelectFile(int title, int filter, string ext,
             StringBuilder path, bool forSave, bool mustExist)
        {
            string cTitle = CwUtil.RscGetString(title);
            string cFilter = CwUtil.RscGetString(filter);
            return SelectFile(cTitle, cFilter, ext, path, forSave, mustExist);
        }

        /// <summary>
        /// Same resource lookups as above, combined with the seeding and copy-back of the
        /// string-based SelectFile.
        /// </summary>
        public static int SelectFile(int title, int filter, string ext,
            ref string path, bool forSave, bool mustExist)
        {
            string cTitle = CwUtil.RscGetString(title);
            string cFilter = CwUtil.RscGetString(filter);
            StringBuilder fn = new StringBuilder(512);
            if (path.Length > 0)
                fn.Append(path);
            int rc = SelectFile(cTitle, cFilter, ext, fn, forSave, mustExist);
            path = fn.ToString();
            return rc;
        }

        /// <summary>
        /// Splits a zero-separated list into at most numItem strings and returns how many were
        /// read. A string ends at a 0, and a second 0 right after it ends the list early. Example:
        /// {a,b,0,c,0,0} with numItem 3 gives "ab" and "c" and returns 2, leaving strs[2] null.
        /// </summary>
        public static int ArrayToStringArray(ushort[] array, int numItem, out string[] strs)
        {
            strs = new string[numItem];
            int j = 0;
            for (int i = 0; i < numItem; i++)
            {
                StringBuilder buf = new StringBuilder(1024);
                while (array[j] != 0)
                {
                    buf.Append(System.Convert.ToChar(array[j]));
                    j++;
                }
                // Steps past the terminator, so j points at the next string's first character or
                // at the 0 that ends the list.
                j++;
                strs[i] = buf.ToString();
                if (array[j] == 0)
                    return (i + 1);
            }
            return numItem;
        }

        /// <summary>
        /// Same parsing as ArrayToStringArray, but it reads native memory and fills the caller's
        /// array, whose length caps the count. Slots past the returned count keep their old values.
        /// </summary>
        public static int IntPtrToStringArray(IntPtr ptr, string[] strs)
        {
            unsafe
            {
                short* array = (short*)ptr.ToPointer();
                int j = 0;
                int numItems = strs.Length;
                for (int i = 0; i < numItems; i++)
                {
                    StringBuilder buf = new StringBuilder(128);
                    while (array[j] != 0)
                    {
                        buf.Append(System.Convert.ToChar(array[j]));
                        j++;
                    }
                    j++;
                    strs[i] = buf.ToString();
                    if (array[j] == 0)
                        return (i + 1);
                }
                return (numItems);
            }
        }

        /// <summary>
        /// Collects strings until it meets an empty one, so the count need not be known in advance.
        /// Example: memory holding "x\0yz\0\0" gives {"x","yz"}, and memory starting with 0 gives
        /// an empty array.
        /// </summary>
        public static string[] IntPtrToStringArray(IntPtr ptr)
        {
            unsafe
            {
                List<string> items = new List<string>(32);
                short* array = (short*)ptr.ToPointer();
                int j = 0;
                while (array[j] != 0)
                {
                    StringBuilder buf = new StringBuilder(128);
                    while (array[j] != 0)
                    {
                        buf.Append(System.Convert.ToChar(array[j]));
                        j++;
                    }
                    j++;
                    items.Add(buf.ToString());
                }
                return (items.ToArray());
            }
        }

        /// <summary>
        /// Copies at most maxLength characters up to the first 0; a maxLength of zero or less means
        /// the whole array. If the text reaches maxLength, its last four kept characters are
        /// replaced by "...". Example: "abcdefgh" with maxLength 6 copies "abcdef", finds the
        /// terminator at 8, and returns "ab...".
        /// </summary>
        public static string ArrayToString(ushort[] array, int maxLength = -1)
        {
            if (maxLength <= 0)
                maxLength = array.Length;
            StringBuilder buf = new StringBuilder(maxLength);
            int j = 0;
            while (j < maxLength && array[j] != 0)
            {
                buf.Append(System.Convert.ToChar(array[j]));
                j++;
            }
            // Moves on to the actual terminator; j ending at maxLength or beyond means the text
            // did not fit below the limit, which includes text exactly maxLength long.
            while (array[j] != 0)
                j++;
            if (j >= maxLength)
            {
                buf.Remove(maxLength - 4, 4);
                buf.Append("...");
            }
            return buf.ToString();
        }

        /// <summary>
        /// Returns a new zero-terminated array one element longer than the string; an empty string
        /// gives {0}.
        /// </summary>
        public static ushort[] StringToArray(string value)
        {
            char[] c = value.ToCharArray();
            int length = c.Length;
            ushort[] array = new ushort[length + 1];
            for (int i = 0; i < length; i++)
                array[i] = c[i];
            array[length] = 0;
            return array;
        }

        /// <summary>
        /// Writes into the existing array and truncates to leave room for the terminator. Example:
        /// a 4-element array and "hello" give h,e,l,0; elements after the terminator keep their old
        /// values.
        /// </summary>
        public static void StringToArray(string value, ref ushort[] array)
        {
            char[] c = value.ToCharArray();
            int length = Math.Min(array.Length - 1, c.Length);
            for (int i = 0; i < length; i++)
                array[i] = c[i];
            array[length] = 0;
        }

        /// <summary>
        /// A zero pointer gives an empty string; otherwise characters are copied up to the first 0.
        /// </summary>
        public static string IntPtrToString(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) return "";
            unsafe
            {
                ushort* array = (ushort*)ptr.ToPointer();
                int j = 0;
                StringBuilder buf = new StringBuilder(128);
                while (array[j] != 0)
                {
                    buf.Append(System.Convert.ToChar(array[j]));
                    j++;
                }
                return buf.ToString();
            }
        }
        /// <summary>
        /// index counts 8-byte double slots of dlist, not bytes, so index 2 reads at byte offset
        /// 16. The bool is read from the first byte of that slot.
        /// </summary>
        public static bool BoolFromDcbPointer(ref DCB_Data cbData, int index)
        {
            unsafe
            {
                // fixed pins dlist so the pointer arithmetic stays valid while the value is read.
                fixed(double* ptr = cbData.dlist)
                {
                    bool* pb = (bool*)(ptr + index);
                    return *pb;
                }
            }
        }
        /// <summary>
        /// Reads a 4-byte int from the start of the slot at index, using the same slot arithmetic
        /// as BoolFromDcbPointer.
        /// </summary>
        public static int IntFromDcbPointer(ref DCB_Data cbData, int index)
        {
            unsafe
            {
                fixed(double* ptr = cbData.dlist)
                {
                    int* pint = (int*)(ptr + index);
                    return *pint;
                }
            }
        }

        /// <summary>
        /// The slot holds a pointer-sized address of zero-terminated UTF-16 text; that address is
        /// followed and the text is copied, while the text itself stays in place.
        /// </summary>
        public static string StringFromDcbPointer(ref DCB_Data cbData, int index)
        {
            unsafe
            {
                fixed (double* ptr = cbData.dlist)
                {
                    IntPtr* pText = (IntPtr*)(ptr + index);
                    ushort* parray = (ushort*)(*pText);

                    int j = 0;
                    StringBuilder buf = new StringBuilder(280);
                    while (parray[j] != 0)
                    {
                        buf.Append(System.Convert.ToChar(parray[j]));
                        j++;
                    }
                    return buf.ToString();
                }
            }
        }

        /// <summary>
        /// Copies each string into a native block from AllocMem sized for its characters plus a
        /// terminator; for example, "abc" takes 8 bytes. With trailing0 the array gets one extra
        /// zero entry at the end to mark where the list stops. The blocks are not freed here, so
        /// they outlive the call.
        /// </summary>
        public static unsafe IntPtr[] StringArrayToIntPtrArray(string[] strs, bool trailing0 = false)
        {
            IntPtr[] strp = new IntPtr[trailing0 ? strs.Length + 1 : strs.Length];
            int i = 0;
            foreach(var x in strs)
            {
                ushort* pu = (ushort*)AllocMem((sizeof(ushort)*(x.Length + 1)));
                int j = 0;
                foreach(var c in x)
                {
                    ushort cc = (ushort)c;
                    pu[j] = cc;
                    j++;
                }
                pu[j] = 0;
                strp[i] = (IntPtr)pu;
                i++; 
            }
            if(trailing0)
                strp[strs.Length] = (IntPtr)0;
            return strp;
        }
    }

}
