using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using SelviZa.Exceptions;

namespace SelviZa.Licensing
{
	using CloudWorx = global::CloudWorx;
	/// <summary>
	/// Helper methods for working with Pce licenses.
	/// </summary>
	[Obfuscation(Exclude=true, ApplyToMembers=false)]
	public class LicenseUtilities
	{
		/// <summary>
		/// Set to look for the license at a specific file name
		/// ***LICENSE FILE AND PRIVILEGED ASSEMBLIES MUST BE IN THE SAME DIRECTORY***
		/// </summary>
		[Obfuscation(Exclude = true)]
		public static string LicenseFile
		{
			set
			{
				if (value != null && value.Length > 0)
				{
					string path = Path.GetDirectoryName(value);
					string file = Path.GetFileName(value);
					if (path.IndexOf('*') < 0 && file.IndexOf('*') >= 0)
					{
						_LicensePath = value;
						_LicenseFile = "";
						LoadLicenseFiles(true);
					}
					else
					{
						_LicenseFile = value;
						LoadLicenseFile(true);
					}
				}
				else
				{
					_LicensePath = "";
					_LicenseFile = "";
					LoadLicenseFiles(true);
				}
			}
		}

		/// <summary>
		/// The global license found during load.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public static LicenseContext License
		{
			[Obfuscation(Exclude = true)]
			get { return _License; }
		}

		/// <summary>
		/// The global license found during load.
		/// </summary>
		internal static PceLicenseContext PceLicense
		{
			get { return _License; }
		}

		/// <summary>
		/// Determines if it is safe for the calling code to run.
		/// </summary>
		/// <returns>True, if execution is permitted.</returns>
		[Obfuscation(Exclude = true)]
		public static bool IsCallerLicensed()
		{
			try
			{
				ValidateCaller();
				return true;
			}
			catch (LicensingException)
			{
				return false;
			}
		}

		/// <summary>
		/// Determines if the license allows a module.
		/// </summary>
		/// <param name="moduleName">Name of the requested module.</param>
		[Obfuscation(Exclude = true)]
		public static bool SupportsModule(string moduleName)
		{
			return _License.HasModule(moduleName);
		}

		/// <summary>
		/// Requests the use of a module.
		/// </summary>
		/// <param name="moduleName">Name of the requested module.</param>
		[Obfuscation(Exclude = true)]
		public static void ValidateModule(string moduleName)
		{
			if (!_License.HasModule(moduleName))
				ThrowLicenseException(Path.GetFileName(Assembly.GetCallingAssembly().Location)
					, "Module " + moduleName + " is not supported");
		}

		/// <summary>
		/// Determines if a stack trace is okay to run.
		/// 
		/// The stack trace is reviewed until a non-system assembly is found that can 
		/// be verified against the license. If all tests pass the method returns 
		/// to allow the call to proceeded, otherwise a exception is thrown.
		/// </summary>
		/// <remarks>
		/// A callee may not spoof the caller's identity through private reflection
		/// since the assembly added to the stack is a verified DLL in the current
		/// process that is unreachable from sandboxed code. Therefore, the stack
		/// may be trusted. The last condition is true if the invoking code uses
		/// reflection on another assembly (such as jscript.exe) or an unverified
		/// reflection of its own assembly.
		/// 
		/// The method is made public to allow yet another level of stack verification
		/// without an additional stack frame.
		/// </remarks>
		[Obfuscation(Exclude = true)]
		public static void ValidateCaller()
		{
			ValidateTerm(Assembly.GetCallingAssembly());

			if (!_License.HasPrivilegedAssembly && !_License.HasLimitBuildDate)
				return;

			StackTrace stack = new StackTrace();
			Assembly currentAssembly = Assembly.GetExecutingAssembly();
			for (int iframe = 1; iframe < stack.FrameCount; ++iframe)
			{
				StackFrame frame = stack.GetFrame(iframe);
				MethodBase method = frame.GetMethod();
				Assembly assembly = method.Module.Assembly;

				if (assembly == currentAssembly)
					continue;

				currentAssembly = assembly;

				if (method.ReflectedType != null)
				{
					string nameSpace = method.ReflectedType.FullName;
					if (nameSpace.StartsWith("System"))
					{
						// Noise. Skip until the first non-system assembly.
						continue;
					}
				}

				if (IsPCEAssembly(assembly))
				{
					// If assembly is a producer and has privilege access, check build date.
					if (_License.HasLimitBuildDate)
						ValidatePCEBuildLimitDate(assembly);
				}
				else if (_License.HasPrivilegedAssembly)
				{
					// Other assemblies must be registered.
					ValidatePrivilegeAssembly(assembly);
					break;
				}
			}
		}

		/// <summary>
		/// Registers an assembly with a secret key.
		/// </summary>
		[Obfuscation(Exclude = true)]
		public static void RegisterAssembly(Assembly assembly, string key)
		{
			PceLicenseContext.RegisterAssembly(assembly, key);
		}

		private static string CppWrapperType()
		{
			// Software may obfuscate the type's name but the name prior must
			// indicates an assembly is a wrapper. If obfuscation removes the
			// leading name, the wrapper probably becomes unusable anyway.
			// To deobfuscate a name is to use both .* flags in the search, i.e.:
			//  iLSpy.exe /search .* /type CppWrapper /namespace .*

			int[] reversedName = { 101, 116, 97, 103, 101, 108, 101, 68, 101, 99
								 , 97, 112, 83, 117, 114, 84, 119, 67, 46, 87
								 , 67, 71, 76 };

			StringBuilder sb = new StringBuilder();
			for (int iReversed = reversedName.Length-1; iReversed >= 0; iReversed--)
				sb.Append((char)reversedName[iReversed]);

			return sb.ToString();
		}


		/// <summary>
		/// Determines if a calling assembly has sufficient permission.
		/// </summary>
		/// <param name="encoded">Encoded ProductKey.</param>
		[Obfuscation(Exclude=true)]
		public static void ValidateLicenseeKey(string encoded)
		{
			if (!_License.HasPrivilegedAssembly)
				return;

			StackTrace stack = new StackTrace();
			Assembly currentAssembly = Assembly.GetExecutingAssembly();
			for (int iframe = 1; iframe<stack.FrameCount; ++iframe)
			{
				StackFrame frame = stack.GetFrame(iframe);
				MethodBase method = frame.GetMethod();
				Assembly assembly = method.Module.Assembly;

				if (assembly == currentAssembly)
					continue;

				currentAssembly = assembly;

				if (method.ReflectedType != null)
				{
					string nameSpace = method.ReflectedType.FullName;
					if (nameSpace.StartsWith("System"))
					{
						// Noise. Skip until the first non-system assembly.
						continue;
					}
				}

				if (IsPCEAssembly(assembly))
				{
					// Verify build date.
					if (_License.HasLimitBuildDate)
						ValidatePCEBuildLimitDate(assembly);
				}
				else
				{
					if (null != assembly.GetType(CppWrapperType(), false))
					{
						if (!LoggedAssemblies.ContainsKey(assembly))
						{
							LicenseLogging.WriteLine("Validate licensee call from:");
							LicenseLogging.WriteLine("  +assembly[{0}]", assembly.FullName);
							LicenseLogging.WriteLine("  +location[{0}]", assembly.Location);
							LoggedAssemblies[assembly] = true;
						}

						// The "fugitive" assembly must not have the required
						// privilege. Then verify if it has access to Wrapper.
						if (!_License.VerifyLicenseeKey(encoded))
							ThrowLicenseException(Path.GetFileName(Assembly.GetCallingAssembly().Location), "Licensee key is invalid.");
					}
					else
					{
						if (!LoggedAssemblies.ContainsKey(assembly))
						{
							LicenseLogging.WriteLine("Validate licensee call from:");
							LicenseLogging.WriteLine("  #assembly[{0}]", assembly.FullName);
							LicenseLogging.WriteLine("  #location[{0}]", assembly.Location);
							LoggedAssemblies[assembly] = true;
						}
					}

					break;
				}
			}
		}


		//----------------------------------
		// Internal helpers
		//----------------------------------

		private static void LoadLicenseFile(bool logging)
		{
			_License.Invalidate(false, "");

			if (!File.Exists(_LicenseFile))
			{
				if (logging) LicenseLogging.WriteLine("Did not find license file [{0}]", _LicenseFile);
			}
			else
			{
				if (logging) LicenseLogging.WriteLine("Loading file [{0}]", _LicenseFile);

				// First, load the specified file.
				PceLicenseLoader loader = new PceLicenseLoader(_License);
				loader.LoadLicense(_LicenseFile);

				if (_License.IsSet && _License.Failure.Length == 0
					&& !_License.Expired && _License.Compatible)
				{
					if (logging) 
					{
						LicenseLogging.WriteLine("Loaded file [{0}]", _LicenseFile);
						LicenseLogging.WriteLine("Summary of license(s):");
						LicenseLogging.WriteLine(_License.ToString());
					}
				}
				else
				{
					if (logging) 
					{
						string reason = _License.Failure;
						if (_License.Expired)
							reason += ";Expired";
						if (!_License.Compatible)
							reason += ";Incompatible";
						LicenseLogging.WriteLine("Failed file [{0}], reason: [{1}]", _LicenseFile, reason);
					}
				}
			}
			_LastLoadTime = DateTime.Now;
		}

		private static void LoadLicenseFiles(bool logging)
		{
			_License.Invalidate(false, "");

			if (logging) LicenseLogging.WriteLine("Start searching for all PCE licenses...");

			int numFiles = 0;
			IEnumerator<string> iter = FindLicenseFiles(logging);
			while (iter.MoveNext())
			{
				string filename = iter.Current;

				// Next, load all matching files in specified path.
				PceLicenseContext foundLicense = new PceLicenseContext(filename);
				if (foundLicense.IsSet && foundLicense.Failure.Length == 0 
					&& !foundLicense.Expired && foundLicense.Compatible)
				{
					++numFiles;
					if (logging)
					{
						LicenseLogging.WriteLine("Loaded file [{0}]", filename);
						LicenseLogging.Write("  ");
						LicenseLogging.WriteLine(foundLicense.ToString());
					}
					_License.Append(foundLicense);
				}
				else
				{
					if (logging) 
					{
						string reason = foundLicense.Failure;
						if (foundLicense.Expired)
							reason += ";Expired";
						if (!foundLicense.Compatible)
							reason += ";Incompatible";
						LicenseLogging.WriteLine("Failed file [{0}], reason: [{1}]", filename, reason);
					}
				}
			}

			if (numFiles == 0)
			{
				if (logging) LicenseLogging.WriteLine("Did not find any valid license file.");
			}
			else
			{
				if (logging)
				{
					LicenseLogging.WriteLine("Summary of license(s):");
					LicenseLogging.Write("  ");
					LicenseLogging.WriteLine(_License.ToString());
				}
			}
			_LastLoadTime = DateTime.Now;
		}

		private static IEnumerator<string> FindLicenseFiles(bool logging)
		{
			bool noGivenPath = _LicensePath == null || _LicensePath.Length == 0;
			string[] roots = new string[noGivenPath ? 4 : 1];

			string nameMatch;
			if (noGivenPath)
			{
				string path = CloudWorx.Net.StringTable.LicenseFolderFormat().TrimEnd('\\');
				roots[0] = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + path;
				roots[1] = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + path;
				roots[2] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + path;

				// Last priority, find grant in the process folder.
				roots[3] = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);
				nameMatch = "Pce.*.xml";
			}
			else
			{
				roots[0] = Path.GetDirectoryName(_LicensePath);
				nameMatch = Path.GetFileName(_LicensePath);
			}

			List<string> matchFiles = new List<string>();
			foreach (string root in roots)
			{
				string directory = root.Length == 0 ? "." : root;

				if (logging) LicenseLogging.WriteLine("Search path [{0}] matching [{1}]", root, nameMatch);

				// Must ensure both the directory and the directory access are safe to use.
				if (Directory.Exists(directory))
				{
					try
					{
						string[] files = Directory.GetFiles(directory, nameMatch);
						foreach (string file in files)
						{
							matchFiles.Add(file);
							if (logging) LicenseLogging.WriteLine("  Found file [{0}]", file);
						}
					}
					catch
					{
						if (logging) LicenseLogging.WriteLine("Exception in searching license files in [{0}]", directory);
					}
				}
			}

			foreach (string file in matchFiles)
				yield return file;
		}

		/// <summary>
		/// Reload the license file, if the last check interval expired.
		/// </summary>
		internal static void VerifyLoadLicense()
		{
			if ((DateTime.Now.Ticks - _LastLoadTime.Ticks) > _LoadInterval)
			{
				if (_LicenseFile == null || _LicenseFile.Length == 0)
				{
					LoadLicenseFiles(false);
				}
				else
				{
					LoadLicenseFile(false);
				}
			}
		}


		private static bool IsPCEAssembly(Assembly assembly)
		{
			string fullname = assembly.FullName;
			if (_TrustedPceAssemblies.ContainsKey(fullname))
				return true;

			byte[] key = assembly.GetName().GetPublicKey();
			bool trusted = PceLicenseContext.KeyEqual(key, _PcePublicKey);
			if (trusted)
				_TrustedPceAssemblies.Add(fullname, true);
			return trusted;
		}

		private static void ValidateTerm(Assembly assembly)
		{
			if (!_License.ValidateTerm())
				ThrowLicenseException(Path.GetFileName(assembly.Location), "Term expired");
		}

		private static void ValidatePCEBuildLimitDate(Assembly assembly)
		{
			DateTime buildDate;
			Version assemblyVersion = assembly.GetName().Version;
			int days = assemblyVersion.Build;
			if (days < 2191)
			{
				// Must be old production. The assembly version format was "#.#.{date}.#"
				string assemblyLocation = assembly.Location;
				if (assemblyLocation == null)
					return;
				buildDate = File.GetCreationTime(assemblyLocation);
			}
			else
			{
				// The build number counts the days since 2000-01-01.
				buildDate = new DateTime(2000, 1, 1) + new TimeSpan(days, 0, 0, 0);
			}

			if (buildDate > _License.DateLimitBuild)
				ThrowLicenseException(Path.GetFileName(assembly.Location), CloudWorx.Net.StringTable.ExceedBuildLimitDateFormat());
		}

		private static void ValidatePrivilegeAssembly(Assembly assembly)
		{
			if (!_License.ValidateAssembly(assembly))
				ThrowLicenseException(Path.GetFileName(assembly.Location), CloudWorx.Net.StringTable.NotPrivilegedAssemblyFormat());
		}

		private static void ThrowLicenseException(string assemblyName, string reason)
		{
			LicenseLogging.WriteLine("License Error: assembly [{0}], reason [{1}]", assemblyName, reason);
			if (_License.Failure.Length > 0)
				throw LGExceptionFactory<LicensingException>.ConstructFromResource(CloudWorx.Net.StringTable.LicenseCreationFailureReason
					, new object[] { assemblyName, _License.Failure });
			else if (reason != null)
				throw LGExceptionFactory<LicensingException>.ConstructFromResource(CloudWorx.Net.StringTable.LicenseCreationFailureReason
					, new object[] { assemblyName, reason });
			else
				throw LGExceptionFactory<LicensingException>.ConstructFromResource(CloudWorx.Net.StringTable.LicenseCreationFailure
					, new object[] { assemblyName });
		}

		private static string _LicenseFile = null;
		private static string _LicensePath = null;
		private static DateTime _LastLoadTime;
		private const long _LoadInterval = 600000000L;    // 60 seconds

		private static readonly Dictionary<string, bool> _TrustedPceAssemblies = new Dictionary<string, bool>(32);
		private static readonly byte[] _PcePublicKey = null;
		private static readonly PceLicenseContext _License = new PceLicenseContext();
		private static readonly Dictionary<Assembly, bool> LoggedAssemblies = new Dictionary<Assembly, bool>();
		static LicenseUtilities()
		{
			_PcePublicKey = Assembly.GetExecutingAssembly().GetName().GetPublicKey();
			LoadLicenseFiles(true);
		}
	}

	/// <summary>
	/// Specify a LicenseContext with requsites to support Pce licensing features.
	/// (Some internal methods and members are available for testing purpose only.)
	/// </summary>
	public class PceLicenseContext : LicenseContext
	{
		/// <summary>
		/// Describes a named assembly with privilege to use the PCE.
		/// </summary>
		public class PrivilegedAssembly
		{
			private string _Name;
			private byte[] _PublicKeyToken;
			private byte[] _PublicKey;

			public string Name
			{
				get { return _Name; }
			}
			public byte[] PublicKeyToken
			{
				get { return _PublicKeyToken; }
			}
			public byte[] PublicKey
			{
				get { return _PublicKey; }
			}

			public PrivilegedAssembly(string name, byte[] publicKey, byte[] publicKeyToken)
			{
				_Name = name;

				// Don't reference the passed arrays, make new arrays.
				// The passed arrays must be clones or write protected.
				_PublicKey = new byte[publicKey.Length];
				_PublicKeyToken = new byte[publicKeyToken.Length];
				Array.Copy(publicKey, _PublicKey, publicKey.Length);
				Array.Copy(publicKeyToken, _PublicKeyToken, publicKeyToken.Length);
		    }
		}

		//
		// Settings of license
		//
		private const int License_Version = 3;
		private string _Failure;
		private bool _IsSet;
		private int _Version;
		private string _Company;
		private DateTime _DateIssued;
		private DateTime _DateExpires;
		private DateTime _DateLimitBuild;

		/// <summary>
		/// A dictionary of privileged key tokens, with key being a long generated
		/// from User's first 8 bytes in public key and values being the key and name.
		/// </summary>
		private Dictionary<long, PrivilegedAssembly> _Products;
		private Dictionary<string, int> _Modules;

		private static readonly System.Text.ASCIIEncoding _ByteConverter = new System.Text.ASCIIEncoding();

		/// <summary>
		/// A license with an empty public key but is matched to one accepts
		/// any private assembly. The number should be small, the run-time
		/// component may also register an assembly.
		/// </summary>
		private static readonly Dictionary<Assembly, long> RegisteredAssemblyMap = new Dictionary<Assembly, long>();

		/// <summary>
		/// Get the empty string for setting success.
		/// Get the failure string for detection of failure.
		/// </summary>
		public string Failure
		{
			get { return _Failure; }
		}

		/// <summary>
		/// Get/set if the license is successfully set or need to reset.
		/// </summary>
		public bool IsSet
		{
			get { return _IsSet; }
			set { _IsSet = value; }
		}

		/// <summary>
		/// The base version of the license format.
		/// </summary>
		public int Version
		{
			get { return _Version; }
			set { _Version = value; }
		}

		/// <summary>
		/// The name of the company.
		/// </summary>
		public string Company
		{
			get { return _Company; }
			set { _Company = value; }
		}

		/// <summary>
		/// The date the license was issued.
		/// </summary>
		public DateTime DateIssued
		{
			get { return _DateIssued; }
			set { _DateIssued = value; }
		}

		/// <summary>
		/// The date the license is good.
		/// </summary>
		public DateTime DateExpires
		{
			get { return _DateExpires; }
			set { _DateExpires = value; }
		}

		/// <summary>
		/// The assembly's build date. 
		/// 
		/// Call only accepted when the assembly older than this date.
		/// </summary>
		public DateTime DateLimitBuild
		{
			get { return _DateLimitBuild; }
			set { _DateLimitBuild = value; }
		}

		/// <summary>
		/// Dictionary of products with privileged access.
		/// </summary>
		public Dictionary<long, PrivilegedAssembly> Products
		{
			get { return _Products; }
		}


		/// <summary>
		/// Test if term is set.
		/// </summary>
		public bool HasTerm
		{
			get
			{
				return _DateExpires.Year < 2100;
			}
		}

		public bool HasLimitBuildDate
		{
			get
			{
				return _DateLimitBuild.Year < 2100;
			}
		}

		/// <summary>
		/// Test if any product is set.
		/// </summary>
		public bool HasPrivilegedAssembly
		{
			get
			{
				return _Products.Count > 0;
			}
		}

		/// <summary>
		/// Add a product, defined by its public key to the established product set.
		/// </summary>
		/// <param name="name">Name of product.</param>
		/// <param name="publicKey">Public key of product.</param>
		/// <param name="publicKeyToken">Public key token of product.</param>
		public void AddProduct(string name, byte[] publicKey, byte[] publicKeyToken)
		{
			PrivilegedAssembly product = new PrivilegedAssembly(name, publicKey, publicKeyToken);
			long key = KeyToken(publicKeyToken);
			_Products[key] = product;
		}

		public void AddProduct(string name, byte[] publicKey)
		{
			byte[] publicKeyToken = PublicKey.CreateTokenFromPublicKey(publicKey);
			AddProduct(name, publicKey, publicKeyToken);
		}

		public void AddProduct(string name, string keyFile)
		{
			// Catch exception when the file is not a strong key pair.
			try
			{
				AssemblyName an = AssemblyName.GetAssemblyName(keyFile);
				if (an != null)
				{
					byte[] keyPair = an.GetPublicKey();
					if (keyPair != null)
					{
						AddProduct(name, keyPair);
						return;
					}
				}
			}
			catch {}

			// Try again as a binary public key.
			using (FileStream stream = new FileStream(keyFile, FileMode.Open))
			{
				using (BinaryReader reader = new BinaryReader(stream))
				{
					byte[] keyPair = reader.ReadBytes((int)stream.Length);
					AddProduct(name, keyPair);
				}
			}
		}



		public bool HasModules
		{
			get
			{
				return _Modules.Count > 0;
			}
		}
		public bool HasModule(string moduleName)
		{
			byte[] tokenBytes = _ByteConverter.GetBytes(moduleName);
			string token = "!" + Convert.ToBase64String(tokenBytes);
			return _Modules.ContainsKey(token);
		}
		public void AddModule(string moduleName)
		{
			if (moduleName[0] == '!')
			{
				_Modules[moduleName] = 1;
			}
			else
			{
				byte[] tokenBytes = _ByteConverter.GetBytes(moduleName);
				string token = "!" + Convert.ToBase64String(tokenBytes);
				_Modules[token] = 1;
			}
		}
		public string GetModules()
		{
			string modules = "";

			foreach (KeyValuePair<string, int> pair in _Modules)
			{
				byte[] moduleBytes = Convert.FromBase64String(pair.Key.Substring(1));
				string module = _ByteConverter.GetString(moduleBytes);
				if (modules.Length == 0)
					modules = module;
				else
					modules += "," + module;
			}
			return modules;
		}
		public void SetModules(string moduleString)
		{
			_Modules.Clear();
			if (string.IsNullOrEmpty(moduleString))
				return;

			string[] modules = moduleString.Split(',');
			foreach (string module in modules)
				AddModule(module);
		}


		/// <summary>
		/// Test if license validation is more caupable in later versions.
		/// </summary>
		public bool Compatible
		{
			get
			{
				return License_Version >= _Version;
			}
		}

		/// <summary>
		/// Validate that the license user term has not expired.
		/// </summary>
		public bool Expired
		{
			get
			{
				return DateTime.Now.Date > _DateExpires;
			}
		}


		/// <summary>
		/// Registers an assemlby with a private key.
		/// </summary>
		/// <param name="assembly">Assembly to register.</param>
		/// <param name="secretKey">Key that is associated with the assembly.</param>
		public static void RegisterAssembly(Assembly assembly, string secretKey)
		{
			long key = DecodeProductKey(secretKey);
			if (key != 0)
				RegisteredAssemblyMap[assembly] = key;
		}

		public bool ValidateAssembly(Assembly assembly)
		{
			// Obfuscator may remove the license check or combines assemblies
			// eliminiating this assembly. Also the default version check should
			// succeed until expired.
			if (Expired)
				LicenseUtilities.VerifyLoadLicense();

			if (!HasPrivilegedAssembly)
				return true;

			byte[] tokenBytes = assembly.GetName().GetPublicKeyToken();
			byte[] keyBytes = assembly.GetName().GetPublicKey();

			// Check if the key is scrubbed, retrive only when data are valid.
			if (tokenBytes.Length != 0 && keyBytes.Length != 0)
			{
				long token = KeyToken(tokenBytes);
				if (_Products.ContainsKey(token))
					if (KeyEqual(_Products[token].PublicKey, keyBytes))
						return true;
			}
			else
			{
				if (RegisteredAssemblyMap.ContainsKey(assembly))
				{
					long key = RegisteredAssemblyMap[assembly];
					if (_Products.ContainsKey(key))
						return true;
				}
			}
			return false;
		}

		public bool ValidateTerm()
		{
			if (Expired)
				LicenseUtilities.VerifyLoadLicense();
			return !Expired;
		}


		public bool ValidateBuildLimitDate(DateTime buildDate)
		{
			if (Expired || buildDate.Date > _DateLimitBuild)
				LicenseUtilities.VerifyLoadLicense();

			return buildDate.Date <= _DateLimitBuild;
		}

		/// <summary>
		/// Invalidate the license and set a reason.
		/// </summary>
		/// <param name="isSet"></param>
		/// <param name="reason"></param>
		public void Invalidate(bool isSet, string reason)
		{
			_IsSet = isSet;
			if (!isSet)
			{
				_Modules.Clear();
				_Products.Clear();
			}
			if (!Expired)
				_DateExpires = DateTime.Now.Date - new TimeSpan(1,0,0,0);

			if (!string.IsNullOrEmpty(reason))
				_Failure = reason;
			else if (_Failure.Length==0)
				_Failure = CloudWorx.Net.StringTable.LicenseFileNotFoundFormat();
		}

		public PceLicenseContext(string licenseFile)
		{
			Initialize();
			LoadLicense(licenseFile);
		}

		public void LoadLicense(string licenseFile)
		{
			_Failure = "";
			PceLicenseLoader loader = new PceLicenseLoader(this);
			loader.LoadLicense(licenseFile);
		}

		public PceLicenseContext()
		{
			Initialize();
			_Failure = CloudWorx.Net.StringTable.LicenseFileNotFoundFormat();
		}

		private void Initialize()
		{
			_IsSet = false;
			_Version = License_Version;
			_DateExpires = new DateTime(2000,1,1);
			_DateLimitBuild = new DateTime(2000,1,1);
			_DateIssued = DateTime.Now.Date;

			_Products   = new Dictionary<long, PrivilegedAssembly>();
			_Modules    = new Dictionary<string, int>();
		}

		private void CopyFrom(PceLicenseContext another)
		{
			_Failure = another.Failure;
			_IsSet = another.IsSet;
			_Version = another.Version;
			_Company = another.Company;
			_DateIssued = another.DateIssued;
			_DateExpires = another.DateExpires;
			_DateLimitBuild = another.DateLimitBuild;
			_Products = another.Products;
			_Modules = another._Modules;
		}

		/// Append field which are scalar, string or date. Those are not additive. 
		/// Due diligence is required if these fields are not equal in either.
		/// Append field which are complex but addable, such as product's and module's name. 
		/// Releventent mismatch may lead to a PCE failure. Possibly the vendor may band
		/// the name or releted parameters to prvent this.
		public void Append(PceLicenseContext another)
		{
			if (Expired)
			{
				if (another.Expired)
					return;
				CopyFrom(another);
			}
			else
			{
				// Unless the file being included is expired, it is appendable to this.
				if (another.Expired) 
					return;

				// Prior to version 2.0 the core module name was ('')
				// Starting at version 2.0 the core module was 'PCECORE'
				if (_Version == 1)
				{
					// Preserve core module, overwrite modules in other file.
					if (another._Version > 1)
					{
						_Version = another._Version;
						AddModule("PCECORE");
						foreach (KeyValuePair<string, int> pair in another._Modules)
							AddModule(pair.Key);
					}
				}
				else
				{
					if (another._Version == 1)
					{
						// Preserve our modules, adding the new core module.
						AddModule("PCECORE");
					}
					else
					{
						// Otherwise add all other modules.
						foreach (KeyValuePair<string, int> pair in another._Modules)
							AddModule(pair.Key);
					}
				}

				// If only one context has a privileged product, it rules out.
				if (!HasPrivilegedAssembly || !another.HasPrivilegedAssembly)
					_Products.Clear();
				else
				{
					foreach (KeyValuePair<long, PrivilegedAssembly> pair in another.Products)
						_Products[pair.Key] = pair.Value;
				}

				// Need the earlier expire date and build limit date.
				if (_DateExpires > another.DateExpires)
					_DateExpires = another.DateExpires;

				if (_DateLimitBuild > another.DateLimitBuild)
					_DateLimitBuild = another.DateLimitBuild;
			}
		}

		public override string ToString()
		{
			if (Failure.Length > 0)
				return Failure;

			if (Expired)
				return "Expired";

			string result = "Valid: ";
			if (HasTerm)
				result += string.Format("Term({0}) ", (DateExpires - DateTime.Now).Days);

			if (HasLimitBuildDate)
				result += string.Format("BuildBefore({0}) ", DateLimitBuild);

			if (HasModules)
				result += string.Format("Modules({0}) ", GetModules());

			if (HasPrivilegedAssembly)
			{
				result += "Product ";
				foreach (KeyValuePair<long, PrivilegedAssembly> pair in Products)
				{
					PrivilegedAssembly entry = pair.Value;
					result += string.Format("[{0}] ", entry.Name);
				}
			}
			return result;
		}

		//----------------------------------
		// String file helpers
		//----------------------------------
		public static void StringToFile(string outfile, string data)
		{
			using (StreamWriter writer = File.CreateText(outfile))
			{
				writer.Write(data);
				writer.Close();
			}
		}
		public static string FileToString(string infile)
		{
			using (StreamReader reader = File.OpenText(infile))
			{
				return reader.ReadToEnd();
			}
		}

		//----------------------------------
		// Internal helpers
		//----------------------------------


		/// <summary>
		/// Defines a column name for a product component.
		/// </summary>
		public static class XmlTags
		{
			public const string License = "license";
			public const string Company = "company";
			public const string Version = "version";
			public const string IssueDate = "issueDate";
			public const string BuildLimitDate = "buildLimitDate";
			public const string ExpireDate = "expireDate";

			public const string PrivilegedAssembly = "privilegedAssembly";
			public const string ProductName = "productName";
			public const string PublicKey = "publicKey";

			public const string CustomData = "customData";
			public const string Modules = "modules";
			public const string Signature = "Signature";
		}

        public static unsafe long KeyToken(byte[] token)
        {
            if (token == null || token.Length < 8)
                return 0;

            fixed (byte* ptoken = &token[0])
            {
                return *(long*)ptoken;
            }
        }

		public static bool KeyEqual(byte[] publicKey1, byte[] publicKey2)
		{
			if (publicKey1 == publicKey2)
				return true;

			if (publicKey1 == null || publicKey2 == null)
				return false;

			int keylen = publicKey1.Length;
			if (keylen != publicKey2.Length)
				return false;

			for (int ichar = 0; ichar < keylen; ++ichar)
				if (publicKey1[ichar] != publicKey2[ichar])
					return false;

			return true;
		}

		public bool VerifyLicenseeKey(string encoded)
		{
			if (!HasPrivilegedAssembly)
				return !Expired;

			long token = DecodeProductKey(encoded);
			return token != 0 && _Products.ContainsKey(token);
		}

		private static long DecodeProductKey(string encoded)
		{
			// String must be at least 16 characters to have a remote chance.
			if (encoded.Length < 16)
				return 0;

			try
			{
				// Decoding a licensee key of version 2300 -
				// Version | TokenHex[16] | ...
				if (string.Compare(encoded, 0, "MgAy", 0, 4) == 0)
				{
					// Convert encoded to buffer read.
					byte[] bytes = Convert.FromBase64String(encoded);

					// Undo the forward XOR chain.
					for (int iByte = bytes.Length-1; iByte > 0; --iByte)
						bytes[iByte] ^= bytes[iByte-1];

					// Undo the position mask.
					for (int iByte = 0; iByte < bytes.Length; ++iByte)
						bytes[iByte] ^= (byte)iByte;

					// Turn encoded blob into string.
					StringBuilder sb = new StringBuilder(bytes.Length);
					for (int iByte = 0; iByte < bytes.Length; ++iByte)
						sb.Append((char)bytes[iByte]);
					string plainText = sb.ToString();

					// Split blob into its fields.
					string[] slots = plainText.Split('|');
					if (slots.Length < 3)
						return 0;

					int version = int.Parse(slots[0]);
					if (version != 2300)
						return 0;

					return long.Parse(slots[1], System.Globalization.NumberStyles.HexNumber);
				}
				else
				{
					// Convert encoded to buffer read.
					byte[] bytes = Convert.FromBase64String(encoded);
					int nLength = bytes.Length;

					// Undo the forward XOR chain.
					for (int iByte = nLength - 1; iByte > 0; --iByte)
						bytes[iByte] ^= bytes[iByte - 1];

					// Undo the length mask.
					for (int iByte = 0; iByte < nLength; ++iByte)
						bytes[iByte] ^= (byte)nLength;

					// Reverse first half of bytes.
					int nMid = nLength / 2;
					for (int iByte = 0; iByte < nMid; ++iByte)
						bytes[iByte] ^= bytes[nLength - iByte - 1];

					// Turn encoded blob into string.
					StringBuilder sb = new StringBuilder(bytes.Length);
					for (int iByte = 0; iByte < nLength; ++iByte)
						sb.Append((char)bytes[iByte]);
					string plainText = sb.ToString();

					// Split blob into its fields.
					string[] slots = plainText.Split('|');
					if (slots.Length < 3)
						return 0;

					int version = int.Parse(slots[0]);
					if (version != 2309)
						return 0;

					return long.Parse(slots[2], System.Globalization.NumberStyles.HexNumber);
				}
			}
			catch (Exception)
			{
				return 0;
			}
		}
	}
}
