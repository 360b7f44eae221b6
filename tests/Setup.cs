using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;
using Xunit.Sdk;

// The engine stand-in keeps its scene in statics: tests run one at a time, each from FrameLoop.Reset().
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: FailOnLoggedException]

// A test fails when the game's code logs an exception during it: the frame loop logs it (Debug.LogException writes
// it to the error stream) and goes on, as the engine does.
[AttributeUsage(AttributeTargets.Assembly)]
public class FailOnLoggedException : BeforeAfterTestAttribute
{
	class ErrorStream : TextWriter
	{
		internal TextWriter m_cOut;
		internal List<Exception> m_lstLogged = new List<Exception>();

		public override Encoding Encoding { get { return m_cOut.Encoding; } }

		public override void Write(char value)
		{
			m_cOut.Write(value);
		}

		public override void WriteLine(object value)
		{
			if (value is Exception)
			{
				m_lstLogged.Add((Exception)value);
			}
			base.WriteLine(value);
		}
	}

	static ErrorStream m_cErrors = new ErrorStream { m_cOut = Console.Error };

	// Set before the first test class is made: the constructors build the scenes and run frames too.
	static FailOnLoggedException()
	{
		Console.SetError(m_cErrors);
	}

	// What was logged since the last test ended, the test class's constructor included.
	public override void After(MethodInfo methodUnderTest)
	{
		int nLogged = m_cErrors.m_lstLogged.Count;
		if (nLogged > 0)
		{
			Exception cFirst = m_cErrors.m_lstLogged[0];
			m_cErrors.m_lstLogged.Clear();
			throw new Exception(nLogged + " exception(s) logged, the first: " + cFirst);
		}
	}
}
