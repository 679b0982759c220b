// Does the COM client's part: creates KEdPmapt, points it at the application server, then calls
// its methods by name, one line of stdin each: Method arg arg ...
// Usage: dotnet run --project example -- HOST PORT
using System;
using System.Linq;
using System.Reflection;
using KEdPmaptBD;

namespace Example
{
	static class Program
	{
		static void Main(string[] args)
		{
			// What CreateObject("KEdPmaptBD.KEdPmapt") gives the COM client.
			KEdPmapt kedpmapt = new KEdPmapt();
			kedpmapt.Set_Appserver(args[0], args[1]);
			string linea;
			while ((linea = Console.ReadLine()) != null)
			{
				string[] palabras = linea.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
				if (palabras.Length == 0)
					continue;
				try
				{
					Llamar(kedpmapt, palabras);
				}
				catch (Exception ex)
				{
					if (ex is TargetInvocationException && ex.InnerException != null)
						ex = ex.InnerException;
					Console.WriteLine(ex.GetType().FullName + ": " + ex.Message);
				}
			}
			kedpmapt.Dispose();
		}

		static void Llamar(KEdPmapt kedpmapt, string[] palabras)
		{
			MethodInfo metodo = typeof(KEdPmapt).GetMethod(palabras[0]);
			if (metodo == null)
				throw new MissingMethodException("KEdPmapt", palabras[0]);
			ParameterInfo[] parametros = metodo.GetParameters();
			object[] valores = new object[parametros.Length];
			int siguiente = 1;
			foreach (ParameterInfo parametro in parametros)
			{
				if (parametro.IsOut || siguiente >= palabras.Length)
					continue;
				string palabra = palabras[siguiente++];
				Type tipo = parametro.ParameterType.IsByRef ? parametro.ParameterType.GetElementType() : parametro.ParameterType;
				if (tipo == typeof(int))
					valores[parametro.Position] = int.Parse(palabra);
				else if (tipo == typeof(string))
					valores[parametro.Position] = palabra;
				else
					valores[parametro.Position] = Valor(palabra);
			}
			object resultado = metodo.Invoke(kedpmapt, valores);
			if (metodo.ReturnType != typeof(void))
				Console.WriteLine("= " + Mostrar(resultado));
			foreach (ParameterInfo parametro in parametros.Where(p => p.ParameterType.IsByRef))
				Console.WriteLine(parametro.Name + " = " + Mostrar(valores[parametro.Position]));
		}

		/// <summary>null is DBNull (COM's Null), a,b an object[] and a,b;c,d an object[] of rows.</summary>
		static object Valor(string palabra)
		{
			if (palabra == "null")
				return DBNull.Value;
			if (palabra.Contains(";"))
				return palabra.Split(';').Select(f => (object)f.Split(',').Cast<object>().ToArray()).ToArray();
			if (palabra.Contains(","))
				return palabra.Split(',').Cast<object>().ToArray();
			return palabra;
		}

		static string Mostrar(object valor)
		{
			if (valor == null)
				return "null";
			if (valor is DBNull)
				return "DBNull";
			if (valor is Array)
				return "[" + string.Join(", ", ((Array)valor).Cast<object>().Select(Mostrar)) + "]";
			if (valor is string)
				return "\"" + valor + "\"";
			return valor.ToString();
		}
	}
}
