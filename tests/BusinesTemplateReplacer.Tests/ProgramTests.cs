/*
 * Runs the program's entry point in-process and checks its effects on a temporary directory tree.
 * One test checks that .phpr files in any letter case, outside .svn folders, get a sibling
 * template named with a trailing "t": credential elements are blanked, connection string and
 * output dir become ##name## placeholders, other elements stay, and the source is unchanged. The
 * other test checks the usage text printed with no argument.
 */
using System;
using System.IO;
using System.Xml;
using Xunit;

public class ProgramTests
{
    /// <summary>
    /// Invokes the assembly's entry point with args as its one string[] parameter and returns what
    /// it wrote to Console.Out. The finally block restores the original writer even when the entry
    /// point throws.
    /// </summary>
    static string Run(params string[] args)
    {
        var output = new StringWriter();
        var saved = Console.Out;
        Console.SetOut(output);
        try { System.Reflection.Assembly.Load("BusinesTemplateReplacer").EntryPoint!.Invoke(null, new object[] { args }); }
        finally { Console.SetOut(saved); }
        return output.ToString();
    }

    const string Project = "<project><m_strConnectInfo1>host</m_strConnectInfo1><m_strODBCPWD>secret</m_strODBCPWD>"
        + "<m_strConnectionString>Server=db</m_strConnectionString><m_strOutputDir>C:\\out</m_strOutputDir><m_strCaption>Shop</m_strCaption></project>";

    [Fact]
    public void WritesTemplatesForPhprFilesOutsideSvn()
    {
        string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(Path.Combine(root, "sub"));
        Directory.CreateDirectory(Path.Combine(root, ".svn"));
        File.WriteAllText(Path.Combine(root, "a.phpr"), Project);
        // The upper-case extension shows matching ignores case, and the expected template name
        // "B.PHPRt" keeps that case.
        File.WriteAllText(Path.Combine(root, "sub", "B.PHPR"), Project);
        File.WriteAllText(Path.Combine(root, ".svn", "c.phpr"), Project);
        File.WriteAllText(Path.Combine(root, "d.xml"), Project);

        Run(root);

        foreach (string template in new[] { Path.Combine(root, "a.phprt"), Path.Combine(root, "sub", "B.PHPRt") })
        {
            var doc = new XmlDocument();
            doc.Load(template);
            Assert.Equal("", doc.GetElementsByTagName("m_strConnectInfo1")[0]!.InnerText);
            Assert.Equal("", doc.GetElementsByTagName("m_strODBCPWD")[0]!.InnerText);
            Assert.Equal("##strConnectionString##", doc.GetElementsByTagName("m_strConnectionString")[0]!.InnerText);
            Assert.Equal("##strOutputDir##", doc.GetElementsByTagName("m_strOutputDir")[0]!.InnerText);
            Assert.Equal("Shop", doc.GetElementsByTagName("m_strCaption")[0]!.InnerText);
        }
        Assert.Equal(Project, File.ReadAllText(Path.Combine(root, "a.phpr")));
        Assert.False(File.Exists(Path.Combine(root, ".svn", "c.phprt")));
        Assert.False(File.Exists(Path.Combine(root, "d.xmlt")));
        Directory.Delete(root, true);
    }

    [Fact]
    public void PrintsUsageWithoutArgument()
    {
        // With no parameters, Run passes an empty args array.
        Assert.Contains("<target path>", Run());
    }
}
