using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Reflection;
using System.Collections;
using Microsoft.CSharp;
using Microsoft.VisualBasic; 

namespace Lanreria.ExtendedDataGrid
{
	/// <summary>
	/// Evaluates expressions given by the CodeSnippetExpression property.
	/// </summary>
	public class ExpressionEngine
	{
		/// <summary>
		/// Compiles the snippet once for each pair of item type and snippet text, then runs it on
		/// item and returns the result's ToString(). item must not be null, because its runtime
		/// type sets both the cache key and the parameter type. A snippet that yields null makes
		/// the ToString() call throw.
		/// </summary>
		public static string Evaluate( string code, object item, CodeLanguage language )
		{
			Assembly ass;
			// The key is the type's full name followed by the code, e.g. "Shop.Order" +
			// "item.Total * 2" gives "Shop.Orderitem.Total * 2".
			string key = item.GetType().FullName + code;
			// If the compiled assembly already is in cache, use it.
			if( AssemblyCache.ContainsKey( key ) )
				ass = AssemblyCache.GetAssembly( key );
			else
			{
				ass = CreateNewAssembly( code, item, language );
				AssemblyCache.Add( ass, key );
			}

			// These names must match the namespace, class and method built in CreateNewAssembly.
			Type type = ass.GetType( "Temp.TempClass" );
			object instance = Activator.CreateInstance( type );
			MethodInfo methodToEvaluate = type.GetMethod( "GetValue" );
			
			return methodToEvaluate.Invoke( instance, new object[] { item } ).ToString();
		}

		/// <summary>
		/// Builds "namespace Temp { class TempClass { public static object GetValue(&lt;item
		/// type&gt; item) { return &lt;code&gt;; } } }" and compiles it in memory. The code is
		/// inserted verbatim, so it must be a single expression in the chosen language.
		/// </summary>
		private static Assembly CreateNewAssembly( string code, object item, CodeLanguage language )
		{
			// Namespace: Temp
			// Classname: TempClass
			CodeTypeDeclaration ctd = new CodeTypeDeclaration( "TempClass" );
			ctd.IsClass = true;
			// Methodname: GetValue
			CodeMemberMethod cmm = new CodeMemberMethod();
			cmm.Name = "GetValue";
			cmm.Attributes = MemberAttributes.Static | MemberAttributes.Public;
			cmm.ReturnType = new CodeTypeReference( typeof( object ) );
			// Parameter Source
			cmm.Parameters.Add( new CodeParameterDeclarationExpression( item.GetType(), "item" ) );
			// Code

			cmm.Statements.Add( new CodeMethodReturnStatement( new CodeSnippetExpression( code ) ) );
			ctd.Members.Add( cmm );

			// Set up CodeDom Tree
			CodeCompileUnit ccu = new CodeCompileUnit();
			CodeNamespace p = new CodeNamespace( "Temp" );
			p.Types.Add( ctd );
			ccu.Namespaces.Add( p );

			// Compiler parameters
			CompilerParameters cp = new CompilerParameters();
			cp.GenerateInMemory = true;

			// Add required references
			ArrayList refs = new ArrayList();
			// The entry assembly and everything it references, directly or indirectly, are passed
			// to the compiler so the snippet can use the item's type and its members.
			Assembly entry = Assembly.GetEntryAssembly();
			refs.Add( entry.Location );
			AddReferences( refs, entry );
			foreach(string reference in refs)
				cp.ReferencedAssemblies.Add( reference );

			// Choose language
			ICodeCompiler comp = null;
			switch( language )
			{
				case CodeLanguage.CSharp:
					comp = new CSharpCodeProvider().CreateCompiler();
					break;
				case CodeLanguage.VBNet:
					comp = new VBCodeProvider().CreateCompiler();
					break;
			}
			
			// Compile
			CompilerResults cr = comp.CompileAssemblyFromDom( cp, ccu );

			// Check for errors
			if( cr.Errors.Count > 0 )
			{
				// All compiler errors are joined with newlines into one exception message.
				string msg = string.Empty;
				foreach( CompilerError err in cr.Errors )
				{
					if( msg != string.Empty )
						msg += "\n";
					msg += err.ErrorText;
				}
				throw new ApplicationException( "Could not compile:\n" + msg );
			}
			
			// return compiled result
			return cr.CompiledAssembly;
		}
	
		private static void AddReferences( ArrayList list, Assembly ass )
		{
			// Walks the reference graph recursively. The Contains check on Location stops at
			// assemblies already listed, so cycles and shared dependencies are added only once.
			foreach( AssemblyName a in ass.GetReferencedAssemblies() )
			{
				Assembly x = Assembly.Load( a.FullName );
				if( !list.Contains( x.Location ) )
				{
					list.Add( x.Location );
					AddReferences( list, x );
				}
			}
		}
	}

	/// <summary>
	/// Workaround helper class to be able to cache assemblies.
	/// When compiling new assemblies in the ExpressionEngine,
	/// they are placed in the application domain. To avoid
	/// duplicates they are cached in the AssemblyCache through this
	/// helper class.
	/// </summary>
	public class AssemblyCache
	{
		private static Hashtable assemblies = new Hashtable();
		public static bool ContainsKey( string key )
		{ return assemblies.ContainsKey( key ); }
		public static void Add( Assembly ass, string key )
		{ assemblies.Add( key, ass ); }
		public static Assembly GetAssembly( string key )
		{ return (Assembly)assemblies[key]; }
		
		// Private constructor to avoid creation
		private AssemblyCache()
		{ }
	}
}
