/*
 * Compiles C# source text into a release-mode DLL in memory with Roslyn, returning its bytes, or
 * null after printing every compiler diagnostic to the console.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using System.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

namespace Zenvevel.Extensions.Generate;

public static class Dll
{
    public static byte[] Compile(this StringBuilder @this, MetadataReference[] references) =>
        Compile(@this.ToString(), references);
    public static byte[] Compile(this string sharpCode, MetadataReference[] references)
    {
        using var stream = new MemoryStream();
        // A new GUID per call gives each compilation its own assembly name, and the underscore
        // prefix keeps the name from starting with a digit.
        var assemblyName = $"_{System.Guid.NewGuid():N}";
        var result = CSharpCompilation.Create(
            assemblyName,
            Helpers.InArray(CSharpSyntaxTree.ParseText(sharpCode)),
            references,
            Options
        ).Emit(stream);
        if(result.Success) return Helpers.AsBytes(stream);
        foreach (var diagnostic in result.Diagnostics) 
            System.Console.WriteLine(diagnostic.GetMessage());
        // Callers must check for null, because the failure details go only to the console.
        return null;
    }

    private static CSharpCompilationOptions Options { get; } = new(
        OutputKind.DynamicallyLinkedLibrary,
        reportSuppressedDiagnostics: true,
        optimizationLevel:OptimizationLevel.Release,
        generalDiagnosticOption: ReportDiagnostic.Hidden);
}

/// <summary>
/// Being collectible lets assemblies loaded through this context be unloaded together.
/// </summary>
public class CustomAssemblyLoadContext() : AssemblyLoadContext(isCollectible: true);
