using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using System.Windows.Forms;
using h.i.Jn;
using Opcodes;

namespace Runtime.Dispatch
{
	internal class DelegateCache
	{
		private object syncRoot;
		private Hashtable methodCache;
		private Hashtable delegateBuckets;

		public DelegateCache()
		{
			syncRoot = new object();
			methodCache = new Hashtable(1000, 0.5f);
			delegateBuckets = new Hashtable(1000, 0.5f);
		}

		public Delegate GetOrCreateDelegate(int methodToken, int delegateTypeToken, object target)
		{
			object lockObject = null;
			Delegate result = null;
			bool lockTaken = false;
			try
			{
				Monitor.Enter(lockObject = syncRoot, ref lockTaken);
				Delegate cached = FindDelegate(methodToken, target);
				if (cached != null)
				{
					return cached;
				}
				DynamicMethod method = (DynamicMethod)methodCache[methodToken];
				if (method == null)
				{
					a.MethodBody body = MethodBodyLocator.bm(methodToken);
					method = DynamicMethodBuilder.BuildDynamicMethod(methodToken, body);
					methodCache[methodToken] = method;
				}
				Type delegateType = typeof(DelegateCache).Module.ResolveType(delegateTypeToken);
				if (target == null)
				{
					result = method.CreateDelegate(delegateType);
				}
				else
				{
					result = method.CreateDelegate(delegateType, target);
				}
				StoreDelegate(result, methodToken, target);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(lockObject);
				}
			}
			return result;
		}

		private void StoreDelegate(Delegate created, int methodToken, object target)
		{
			DelegateBucket bucket;
			// Get the list of delegates that use the cached
			// DynamicMethod. Create the list if it does not exist.
			bucket = (DelegateBucket)delegateBuckets[methodToken];
			if (bucket == null)
			{
				bucket = new DelegateBucket();
				delegateBuckets[methodToken] = bucket;
			}

			// Add the delegate to the list.
			bucket.dg(target, created);
		}

		private Delegate FindDelegate(int methodToken, object target)
		{
			DelegateBucket bucket;
			// Get the list and return null if it does not exist.
			bucket = (DelegateBucket)delegateBuckets[methodToken];
			if (bucket == null)
			{
				return null;
			}

			// Search the list.
			return bucket.df(target);
		}
	}
}

internal delegate object InvokeDelegate(object target, int argument);

public sealed class DynamicInvoker
{
	public static object Invoke(object target, int argument)
	{
		Delegate handler = ExecutionGuard.GetDelegate(-889275714, -4370, null);
		return ((InvokeDelegate)handler).Invoke(target, argument);
	}
}

internal class TerminationException : Exception
{
	public int ExitCode;

	public TerminationException(int exitCode)
	{
		ExitCode = exitCode;
	}
}

public class ExecutionGuard
{
	private static Runtime.Dispatch.DelegateCache cache = new Runtime.Dispatch.DelegateCache();

	public static Delegate GetDelegate(int methodToken, int delegateTypeToken, object target)
	{
		Delegate result = null;
		try
		{
			result = cache.GetOrCreateDelegate(methodToken, delegateTypeToken, target);
		}
		catch (TerminationException termination)
		{
			Environment.Exit(termination.ExitCode);
		}
		catch (ProtectionException protectionError)
		{
			string logPath = WriteErrorLog(protectionError);
			string message = "An error has occurred in the protection runtime.\n\nError: " + protectionError.br() + "\nExtendedError: " + protectionError.bs();
			if (logPath != null)
			{
				message = message + "\n\nA detailed log can be found here:\n" + logPath;
			}
			message += "\n\nIf the problem persists please contact your software supplier.";
			MessageBox.Show(message, "Runtime Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			Environment.Exit(protectionError.br());
		}
		catch (Exception exceptionToDisplay)
		{
			string logPath = WriteErrorLog(exceptionToDisplay);
			string message = "An unhandled error has occurred.\n\n" + exceptionToDisplay.StackTrace + "\n\n\"" + exceptionToDisplay.Message + "\"";
			if (logPath != null)
			{
				message = message + "\n\nA detailed log can be found here:\n" + logPath;
			}
			message += "\n\nIf the problem persists please contact your software supplier.";
			MessageBox.Show(message, "Runtime Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
			Environment.Exit(-1);
		}
		return result;
	}

	private static string WriteErrorLog(Exception error)
	{
		string path = null;
		try
		{
			path = Path.GetTempFileName();
			string text = "************* EXCEPTION *************\n";
			for (Exception current = error; current != null; current = current.InnerException)
			{
				text = text + "Message: " + current.Message + "\n";
				text = text + "ToString: " + current.ToString() + "\n";
				text = text + "Type: " + current.GetType().ToString() + "\n";
				text += "Stack Trace:\n";
				text = text + current.StackTrace + "\n";
				text += "\n";
				if (current.InnerException != null)
				{
					text += "**** INNER EXCEPTION ****\n";
				}
			}
			StreamWriter writer = new StreamWriter(new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite));
			writer.Write(text);
			writer.Close();
		}
		catch (Exception)
		{
		}
		return path;
	}
}

namespace Opcodes
{
	internal class TokenKinds
	{
		public const int Code32 = 32;
		public const int Code34 = 34;
		public const int Code33 = 33;
		public const int Code35 = 35;
		public const int Code37 = 37;
		public const int Code36 = 36;
		public const int Code15 = 15;
		public const int Code11 = 11;
		public const int Code12 = 12;
		public const int Code14 = 14;
		public const int Code18 = 18;
		public const int Code39 = 39;
		public const int FieldKind = 4;
		public const int Code16 = 16;
		public const int Code13 = 13;
		public const int Code29 = 29;
		public const int Code38 = 38;
		public const int Code42 = 42;
		public const int Code44 = 44;
		public const int Code28 = 28;
		public const int Code9 = 9;
		public const int Code40 = 40;
		public const int MemberRefKind = 10;
		public const int MethodKind = 6;
		public const int Code25 = 25;
		public const int Code24 = 24;
		public const int MethodSpecKind = 43;
		public const int Code0 = 0;
		public const int Code26 = 26;
		public const int Code41 = 41;
		public const int Code8 = 8;
		public const int Code23 = 23;
		public const int Code21 = 21;
		public const int SignatureKind = 17;
		public const int TypeDefKind = 2;
		public const int TypeRefKind = 1;
		public const int TypeSpecKind = 27;
		public const int StringKind = 112;
	}
}

internal class DynamicMethodBuilder
{
	private static byte[] EmptyLocalSignature = new byte[]{7, 0};

	public static DynamicMethod BuildDynamicMethod(int methodToken, a.MethodBody body)
	{
		int i = 0;
		MethodBase original = typeof(DynamicMethodBuilder).Module.ResolveMethod(methodToken);
		ParameterInfo[] parameters = original.GetParameters();
		int offset = 0;
		if (!original.IsStatic)
		{
			offset = 1;
		}
		Type[] parameterTypes = new Type[parameters.Length + offset];
		i = 0;
		while (i < parameters.Length)
		{
			parameterTypes[i + offset] = parameters[i].ParameterType;
			i++;
		}
		if (offset == 1)
		{
			parameterTypes[0] = original.DeclaringType;
		}
		DynamicMethod method;
		if (original.DeclaringType != null)
		{
			if (original.IsConstructor)
			{
				method = new DynamicMethod("", null, parameterTypes, original.DeclaringType, true);
			}
			else
			{
				method = new DynamicMethod("", ((MethodInfo)original).ReturnType, parameterTypes, original.DeclaringType, true);
			}
		}
		else
		{
			method = new DynamicMethod("", ((MethodInfo)original).ReturnType, parameterTypes, original.Module, true);
		}
		DynamicILInfo ilInfo = method.GetDynamicILInfo();
		if (body.bu == 0)
		{
			ilInfo.SetLocalSignature(EmptyLocalSignature);
		}
		else
		{
			ilInfo.SetLocalSignature(original.Module.ResolveSignature(body.bu));
		}
		i = 0;
		while (i < body.bx.Length)
		{
			int token = ReadInt32(body.bw, body.bx[i]);
			int resolved = ResolveToken(ilInfo, original.Module, token);
			if (resolved == 0)
			{
				object[] details = new object[3];
				details[0] = token;
				details[1] = methodToken;
				details[2] = body.bx[i];
				throw new ProtectionException(1608, details);
			}

			WriteInt32(body.bw, body.bx[i], resolved);
			i++;
		}
		ilInfo.SetCode(body.bw, body.bv);
		i = 0;
		while (i < body.ca.Length)
		{
			int token = ReadInt32(body.bz, body.ca[i]);
			int resolved = ResolveToken(ilInfo, original.Module, token);
			if (resolved == 0)
			{
				object[] details = new object[2];
				details[0] = token;
				details[1] = body.ca[i];
				throw new ProtectionException(1609, details);
			}

			WriteInt32(body.bz, body.ca[i], resolved);
			i++;
		}
		ilInfo.SetExceptions(body.bz);
		i = 0;
		while (i < parameters.Length)
		{
			method.DefineParameter(i + 1, parameters[i].Attributes, "");
			i++;
		}
		return method;
	}

	private static int ResolveToken(DynamicILInfo ilInfo, Module module, int token)
	{
		int result = 0;
		try
		{
			long kind = (token & 4278190080L) >> 24;
			switch ((int)kind)
			{
				case TokenKinds.TypeRefKind:
				case TokenKinds.TypeDefKind:
				case TokenKinds.TypeSpecKind:
					result = ilInfo.GetTokenFor(module.ResolveType(token).TypeHandle);
					break;
				case TokenKinds.FieldKind:
					result = ilInfo.GetTokenFor(module.ResolveField(token).FieldHandle);
					break;
				case TokenKinds.MethodKind:
					result = ilInfo.GetTokenFor(module.ResolveMethod(token).MethodHandle);
					break;
				case TokenKinds.MemberRefKind:
					MemberTypes memberType = module.ResolveMember(token).MemberType;
					if (memberType == MemberTypes.Constructor || memberType == MemberTypes.Method)
					{
						if (module.ResolveMethod(token).DeclaringType.IsGenericType)
						{
							result = ilInfo.GetTokenFor(module.ResolveMethod(token).MethodHandle, module.ResolveMethod(token).DeclaringType.TypeHandle);
						}
						else
						{
							result = ilInfo.GetTokenFor(module.ResolveMethod(token).MethodHandle);
						}
					}
					else if (memberType == MemberTypes.Field)
					{
						result = ilInfo.GetTokenFor(module.ResolveField(token).FieldHandle);
					}
					break;
				case TokenKinds.SignatureKind:
					result = ilInfo.GetTokenFor(module.ResolveSignature(token));
					break;
				case TokenKinds.MethodSpecKind:
					MethodBase method = module.ResolveMethod(token);
					if (method.DeclaringType.IsGenericType)
					{
						result = ilInfo.GetTokenFor(method.MethodHandle, method.DeclaringType.TypeHandle);
					}
					else
					{
						result = ilInfo.GetTokenFor(method.MethodHandle);
					}
					break;
				case TokenKinds.StringKind:
					result = ilInfo.GetTokenFor(module.ResolveString(token));
					break;
			}
		}
		catch (Exception inner)
		{
			object[] details = new object[1];
			details[0] = token;
			throw new ProtectionException(1610, details, inner);
		}
		return result;
	}

	private static int ReadInt32(byte[] buffer, int offset)
	{
		int b0 = (int)buffer[offset];
		int b1 = (int)buffer[offset + 1];
		int b2 = (int)buffer[offset + 2];
		int b3 = (int)buffer[offset + 3];
		int value = b0 | b1 << 8 | b2 << 16 | b3 << 24;
		return value;
	}

	private static void WriteInt32(byte[] buffer, int offset, int value)
	{
		buffer[offset] = (byte)(value & 255);
		buffer[offset + 1] = (byte)((value & 65280) >> 8);
		buffer[offset + 2] = (byte)((value & 16711680) >> 16);
		buffer[offset + 3] = (byte)((value & 4278190080L) >> 24);
	}
}

internal class PrimitiveBoxer
{
	private static object sink;

	public static void BoxPrimitives()
	{
		bool flag = false;
		char c = 'a';
		byte b = 0;
		sbyte b2 = 0;
		short num = 0;
		ushort num2 = 0;
		int num3 = 0;
		uint num4 = 0u;
		long num5 = 0L;
		ulong num6 = 0uL;
		float num7 = 0f;
		double num8 = 0.0;
		IntPtr intPtr = new IntPtr(0);
		UIntPtr uIntPtr = new UIntPtr(0u);
		sink = null;
		sink = flag;
		sink = c;
		sink = b;
		sink = b2;
		sink = num;
		sink = num2;
		sink = num3;
		sink = num4;
		sink = num5;
		sink = num6;
		sink = num7;
		sink = num8;
		sink = intPtr;
		sink = uIntPtr;
	}
}
