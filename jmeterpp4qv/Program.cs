/*
 * Generates a JMeter test plan from a project XML file by copying and patching elements of a
 * template plan. Main reads the command-line options into the static Parameters, loads the
 * project, and checks its method and type. It then writes thread, environment and user-defined
 * settings into the template, reads the scenario with ReadScript and hands it to CreateScript.
 * CreateScript walks the actions in order and calls CloneNode, which copies the matching template
 * element from the action or extractor thread group into the target thread group and fills its
 * placeholders through PreCloneModifications and PreCloneTimerModifications. Disabled elements are
 * optionally stripped before the indented result is written.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Mono.Options;

namespace jmeterpp4qv
{
    public static class Program
    {
        /// <summary>
        /// Starts at 0, so the first element CloneNode renames gets the suffix #1.
        /// </summary>
        private static int _actionSequenceNumber;

        /// <summary>
        /// The two accepted values of the project's type attribute. CreateScript and CloneNode
        /// compare Parameters.Type with REGRESSION_SCRIPT to decide whether reg-- elements are
        /// emitted, so the text must match the project file exactly, case included.
        /// </summary>
        public const string LOAD_SCRIPT = "LoadScript";
        private const string REGRESSION_SCRIPT = "RegressionScript";

        public static void Main ( string[] args )
        {
            // One reader variable serves both loads: first the project file, then the template,
            // each closed after its XmlDocument.Load.
            XmlTextReader reader;

            // Any exception no inner handler catches lands in the final catch, which prints a
            // generic failure. Main returns void, so the process still ends with exit code 0; only
            // ExitWithError produces a non-zero code.
            try
            {
                try
                {
                    #region Handle input parameters (with defaults)
                    // In Mono.Options a trailing = makes the value required and a trailing : makes
                    // it optional, so -o without a file leaves OutputFile null and the default
                    // below applies. Flag options receive a non-null value only when present,
                    // which sets the matching Parameters flag to true.
                    var optionSet = new OptionSet
                        {
                            { "i|input=" , "Project file to use as input source (*.xml)" , v => Parameters.InputFile = v } ,
                            { "o|output:" , "Output filename to create from template (*.jmx)" , v => Parameters.OutputFile = v } ,
                            { "t|template=" , "Override the default template file" , v => Parameters.TemplateFile = v } ,
                            { "s|silent" , "Run in silent mode, without any console output" , v => Parameters.Silent = v != null } ,
                            { "r|remove" , "Remove disabled objects from generated file" , v => Parameters.Remove = v != null } ,
                            { "v|verbosive" , "Verbosive output" , v => Parameters.Verbosive = v != null } ,
                            { "?|h|help" , "Show usage information" , v => Parameters.Help = v != null }
                        };

                    // Parse returns the arguments that matched no option, and they are ignored
                    // here. A required value that is missing raises an exception, which the catch
                    // below prints before returning.
                    optionSet.Parse(args);

                    // The banner goes through ConsoleOutput, so -s hides it.
                    ConsoleOutput(
                        string.Format(
                            "JMeter Pre-Processing for GarvovexView v{0} Copyright (C) 2011-2017 LanriNix",
                            Assembly.GetExecutingAssembly().GetName().Version));

                    ConsoleOutput("This program comes with ABSOLUTELY NO WARRANTY." , true , false);
                    ConsoleOutput("This is free software, and you are welcome to redistribute it" , true , false);
                    ConsoleOutput("under certain conditions.\n" , true , false);

                    // The usage text is written with Console.WriteLine rather than ConsoleOutput,
                    // so it appears even with -s. The same holds for the missing-input error
                    // below.
                    if ( Parameters.Help || args.Length == 0 )
                    {
                        Console.WriteLine("Usage: jmeterpp4qv [options]");
                        Console.WriteLine("JMeter Pre-Processing Tool for GarvovexView");
                        Console.WriteLine();
                        Console.WriteLine("Options:");
                        optionSet.WriteOptionDescriptions(Console.Out);
                        Console.WriteLine();
                        Console.WriteLine(
                            "Options can be in the form -option, /option or --long-option");

                        return;
                    }

                    if ( string.IsNullOrEmpty(Parameters.InputFile) )
                    {
                        Console.WriteLine("ERROR: --input parameter is missing or incorrent file format!");
                        return;
                    }

                    // Without -o the output sits beside the input with its extension changed, so
                    // project.xml becomes project.jmx.
                    if ( string.IsNullOrEmpty(Parameters.OutputFile) )
                        Parameters.OutputFile = Path.ChangeExtension(Parameters.InputFile , ".jmx");
                    #endregion
                }
                catch ( Exception e )
                {
                    ConsoleOutput("ERROR: " + e.Message , true , false);
                    return;
                }

                // XML Header
                ConsoleOutput("Reading: " + Parameters.InputFile , true , false);
                reader = new XmlTextReader(Parameters.InputFile);
                // XmlResolver is set to null so that loading never fetches external entities or
                // DTDs.
                reader.XmlResolver = null;

                //Create XmlDocument
                var configDoc = new XmlDocument();
                // A malformed or unreadable project file is reported here, and the run ends
                // without writing any output.
                try
                {
                    configDoc.Load(reader);
                }
                catch ( Exception e )
                {
                    ConsoleOutput("ERROR: " + e.Message , true , false);
                    return;
                }
                reader.Close();

                // Only method "JMeter" with type LoadScript or RegressionScript is accepted;
                // anything else stops with an error.
                if ( ReadString(ref configDoc , "/script" , "method" , false) != "JMeter" )
                {
                    // The attribute is read a second time only to name the unsupported method in
                    // the message.
                    ConsoleOutput(
                        "ERROR: Module for method '" + ReadString(ref configDoc , "/script" , "method") + "' is missing!" ,
                        true , false);
                    return;
                }

                // The type attribute selects regression mode. LoadScript needs no extra work,
                // which is why its branch is empty.
                var scriptType = ReadString(ref configDoc , "/script" , "type" , false);
                var scriptIsRegression = false;
                if ( scriptType.Equals(LOAD_SCRIPT) )
                { }
                else if ( scriptType.Equals(REGRESSION_SCRIPT) )
                    scriptIsRegression = true;
                else
                {
                    ConsoleOutput(
                        "ERROR: Module for type '" + ReadString(ref configDoc , "/script" , "type") + "' is missing!" ,
                        true , false);
                    return;
                }

                // Version must be set before the template is opened below, because
                // Parameters.TemplateFile substitutes it on every read. A value of 11 here gives
                // Generic-QV11.jmx, unless -t supplied a name without the {VERSION} placeholder.
                // Version also selects the Sense1.0 paths in GetEnvironmentVariables, in the
                // header loop and in CloneNode.
                Parameters.Version = ReadString(ref configDoc , "/script" , "qlikview" , false);
                // Type drives the regression checks inside CreateScript and CloneNode. This is
                // separate from scriptIsRegression, which only Main uses.
                Parameters.Type = ReadString(ref configDoc , "/script" , "type" , false);

                // Only the first row is used later. Its columns are threadcount, rampup, loopcount
                // and duration in that order, and an absent attribute is null.
                var threadSettings = ReadConfig(ref configDoc , "/script/settings/thread",
                    new[] { "threadcount" , "rampup" , "loopcount" , "duration" });

                // The switch below addresses columns by index: 0 name, 1 value, 2 headers, 3
                // usecookie, 4 usereduced, 5 usebasicauth, 6 sectionaccess, 7 dosavebinaries. Each
                // special name checks its own flag column, so BASICAUTHENTICATION is tested
                // against column 5 and USESECTIONACCESS against column 6.
                var userDefinedVariables = ReadConfig(ref configDoc , "/script/variables/set",
                    new[]
                        {
                            "name" , "value" , "headers" , "usecookie" , "usereduced" , "usebasicauth" , "sectionaccess" ,
                            "dosavebinaries"
                        });

                // A null result means the Sense settings were invalid, and the process exits with
                // code -1.
                var environmentVariables = GetEnvironmentVariables(configDoc);
                if ( environmentVariables == null )
                {
                    ExitWithError();
                }

                var templateDoc = new XmlDocument();
                // A relative TemplateFile is resolved against the current working directory, not
                // the executable's folder.
                if ( !System.IO.File.Exists(Parameters.TemplateFile) )
                {
                    ConsoleOutput("Template file '" + Parameters.TemplateFile + "' does not exist!" , true , false);
                    return;
                }

                ConsoleOutput("\nTemplate: " + Parameters.TemplateFile , false , true);
                reader = new XmlTextReader(Parameters.TemplateFile);
                reader.XmlResolver = null;
                templateDoc.Load(reader);
                reader.Close();

                // keeps comments
                templateDoc.PreserveWhitespace = true;

                // If the template has a TestPlan comment, it is printed after the template name as
                // a short description, in verbose mode only.
                if ( templateDoc.SelectSingleNode(
                        "/jmeterTestPlan/hashTree/TestPlan/stringProp[@name='TestPlan.comments']") != null )
                {
                    var description = ReadString(ref templateDoc ,
                        "/jmeterTestPlan/hashTree/TestPlan/stringProp[@name='TestPlan.comments']" , "" , false);

                    ConsoleOutput(!string.IsNullOrEmpty(description) ? " (" + description + ")" : "" , true , true);
                }

                #region Environment settings

                // When no thread element is present, the defaults are one thread, one second of
                // ramp-up, one loop and no duration.
                if ( threadSettings.GetLength(0) < 1 )
                {
                    threadSettings = new[,] { { "1" , "1" , "1" , "" } };
                }

                ConsoleOutput(
                    string.Format("{1}Setting ThreadGroup properties for: '{0}'" , Parameters.TargetGroup ,
                        Environment.NewLine) ,
                    true , true);
                // Base XPath of the generated scenario's ThreadGroup. The thread properties below
                // are addressed relative to it.
                var targetNode = "/jmeterTestPlan/hashTree/hashTree/ThreadGroup[@testname='" +
                                 Parameters.TargetGroup +
                                 "']";

                ConsoleOutput("Number of Threads (users): " + threadSettings[0 , 0] , true , false);
                // Each value is wrapped as a JMeter property lookup with the project value as its
                // default. Threadcount 10 becomes ${__P(vThreads,10)}, and a vThreads property
                // supplied at run time takes precedence over the 10.
                ChangeInnerTextFirst(ref templateDoc , targetNode + "/stringProp[@name='ThreadGroup.num_threads']" ,
                    "" ,
                    "${__P(vThreads," + threadSettings[0 , 0] + ")}");
                ConsoleOutput("Ramp-Up Period (in seconds): " + threadSettings[0 , 1] , true , false);
                ChangeInnerTextFirst(ref templateDoc , targetNode + "/stringProp[@name='ThreadGroup.ramp_time']" , "" ,
                    "${__P(vRampup," + threadSettings[0 , 1] + ")}");
                ConsoleOutput("Loop Count: " + threadSettings[0 , 2] , true , false);
                ChangeInnerTextFirst(ref templateDoc , targetNode + "/elementProp/stringProp[@name='LoopController.loops']" , "" ,
                    "${__P(vLoopCount," + threadSettings[0 , 2] + ")}");
                if ( !string.IsNullOrEmpty(threadSettings[0 , 3]) )
                {
                    var duration = 1;
                    // Scheduler mode and duration are switched on only for a positive integer. The
                    // value 0, or text, leaves the template's scheduler settings untouched.
                    if ( int.TryParse(threadSettings[0 , 3] , out duration) && duration > 0 )
                    {
                        ConsoleOutput("Duration: " + threadSettings[0 , 3] , true , false);
                        ChangeInnerTextFirst(ref templateDoc , targetNode + "/boolProp[@name='ThreadGroup.scheduler']" , "" ,
                            "true");
                        ChangeInnerTextFirst(ref templateDoc , targetNode + "/stringProp[@name='ThreadGroup.duration']" ,
                            "" , "${__P(vDuration," + threadSettings[0 , 3] + ")}");
                    }
                }
                #endregion

                #region GarvovexView environment settings
                ConsoleOutput(Environment.NewLine + "Setting environment variables:" , true , true);
                // Each row's name picks the Argument of the same name in the template's
                // Environment Settings element. A name with no matching Argument only prints a
                // warning.
                for ( var i = 0 ; i < environmentVariables.GetLength(0) ; i++ )
                {
                    ConsoleOutput(environmentVariables[i , 0] + " = " + environmentVariables[i , 1] , true , true);
                    ChangeInnerTextFirst(ref templateDoc ,
                        "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Environment Settings']/collectionProp/elementProp[@name='" +
                        environmentVariables[i , 0] + "']/stringProp[@name='Argument.value']" , "" ,
                        environmentVariables[i , 1]);
                }
                #endregion

                #region  GarvovexView user defined settings

                ConsoleOutput(Environment.NewLine + "Setting user defined variables:" , true , true);
                var sectionAccessDocSet = false;
                // This stays false unless a DOSAVEBINARYFILES row says true, and in regression
                // mode that disables the reg-- ResultSaver elements.
                var doSaveBinaryFiles = false;
                for ( var i = 0 ; i < userDefinedVariables.GetLength(0) ; i++ )
                {
                    switch ( userDefinedVariables[i , 0] )
                    {
                        case "HEADERFILE":
                            // HEADERFILE applies only when both a file path and a header list are
                            // given. Otherwise the row is skipped entirely, and the header CSV and
                            // header manager keep their template state.
                            if ( string.IsNullOrEmpty(userDefinedVariables[i , 1]) ||
                                 string.IsNullOrEmpty(userDefinedVariables[i , 2]) )
                                continue;

                            // This is printed without a newline so the generated header variable
                            // list can follow on the same line further down.
                            ConsoleOutput(userDefinedVariables[i , 0] + " = " + userDefinedVariables[i , 1] , false , true);

                            // Paths starting with "." are made relative to the JMeter wdir
                            // property at run time; for example ./h.csv becomes
                            // ${__P(wdir,)}\./h.csv.
                            if ( userDefinedVariables[i , 1].StartsWith(".") )
                                userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Test Variables']/collectionProp/elementProp[@name='" +
                                userDefinedVariables[i , 0] + "']/stringProp[@name='Argument.value']" , "" ,
                                userDefinedVariables[i , 1]);

                            // Splitting on commas keeps empty entries, so "a,,b" yields H1 to H3
                            // with an empty middle header name.
                            var headers = userDefinedVariables[i , 2].Split(',');
                            var csvHeaderList = "";
                            var xmlHeaders = "";

                            // Header columns are named H1..Hn in order. For example, "a, b" gives
                            // variableNames "H1,H2" and header values ${H1} and ${H2}. Nothing is
                            // generated for version "Sense1.0".
                            for ( var j = 0 ; Parameters.Version != "Sense1.0" && j < headers.Length ; j++ )
                            {
                                csvHeaderList += string.Format("H{0}{1}" , j + 1 , j + 1 < headers.Length ? "," : "");
                                xmlHeaders += "<elementProp name=\"\" elementType=\"Header\">";
                                xmlHeaders += "<stringProp name=\"Header.name\">" + headers[j].Trim() + "</stringProp>";
                                xmlHeaders += "<stringProp name=\"Header.value\">${H" + (j + 1) + "}</stringProp>";
                                xmlHeaders += "</elementProp>";
                            }

                            // The CSV data set receives the H1..Hn variable names, and both it and
                            // the header manager are then switched on.
                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='Headers from file']/stringProp[@name='variableNames']" ,
                                "" , csvHeaderList);

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='Headers from file']" , "enabled" ,
                                "true");

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/HeaderManager[@testname='HTTP Header Manager']" ,
                                "enabled" , "true");

                            // The XPath carries no testname, so the header elements go into the
                            // first HeaderManager collectionProp in document order.
                            var xmlNode = templateDoc.CreateDocumentFragment();
                            // The header markup is built by concatenation, so header names go into
                            // InnerXml verbatim and must already be valid XML text.
                            xmlNode.InnerXml = xmlHeaders;
                            templateDoc.DocumentElement
                                .SelectSingleNode(
                                    "/jmeterTestPlan/hashTree/hashTree/HeaderManager/collectionProp")
                                .AppendChild(xmlNode);

                            ConsoleOutput(
                                " (" + csvHeaderList + " = " + userDefinedVariables[i , 2] + ")" , true , true);
                            break;
                        case "LICENSECOOKIE":
                            // Column 3 must be exactly TRUE. Any other text, including lowercase
                            // true, skips the cookie.
                            if ( userDefinedVariables[i , 3] != "TRUE" )
                                continue;

                            // The cookie's value is the literal MACHINE-ID-PLACEHOLDER. Its domain
                            // is ${WEBSERVER}, which refers to the WEBSERVER value written into
                            // Environment Settings above.
                            var cookieInnerText = "";
                            cookieInnerText += "<elementProp name=\"qlikmachineid\" elementType=\"Cookie\" testname=\"qlikmachineid\">";
                            cookieInnerText +=
                                "<stringProp name=\"Cookie.value\">MACHINE-ID-PLACEHOLDER</stringProp>";
                            cookieInnerText += "<stringProp name=\"Cookie.domain\">${WEBSERVER}</stringProp>";
                            cookieInnerText += "<stringProp name=\"Cookie.path\"></stringProp>";
                            cookieInnerText += "<boolProp name=\"Cookie.secure\">false</boolProp>";
                            cookieInnerText += "<longProp name=\"Cookie.expires\">0</longProp>";
                            cookieInnerText += "<boolProp name=\"Cookie.path_specified\">true</boolProp>";
                            cookieInnerText += "<boolProp name=\"Cookie.domain_specified\">true</boolProp>";
                            cookieInnerText += "</elementProp>";

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/CookieManager[@testname='Headers from file']/stringProp[@name='variableNames']" ,
                                "" , cookieInnerText);
                            // A second copy, parsed as markup this time, is appended to the first
                            // CookieManager collectionProp. This adds one cookie element per
                            // LICENSECOOKIE row.
                            var xmlNode1 = templateDoc.CreateDocumentFragment();
                            xmlNode1.InnerXml = cookieInnerText;
                            templateDoc.DocumentElement
                                .SelectSingleNode(
                                    "/jmeterTestPlan/hashTree/hashTree/CookieManager/collectionProp")
                                .AppendChild(xmlNode1);
                            break;
                        // USEREDUCEDDOCS is gated on column 4. It writes its path to the DOCFILE
                        // Argument rather than to an Argument named after the row.
                        case "USEREDUCEDDOCS":
                            if ( userDefinedVariables[i , 4] != "TRUE" )
                                continue;

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='ReducedDocs from file']" ,
                                "enabled" , "true");

                            ConsoleOutput(
                                userDefinedVariables[i , 0] + " = " + userDefinedVariables[i , 1] , true , true);

                            if ( userDefinedVariables[i , 1].StartsWith(".") )
                                userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Test Variables']/collectionProp/elementProp[@name='DOCFILE']/stringProp[@name='Argument.value']" ,
                                "" , userDefinedVariables[i , 1]);

                            break;
                        // BASICAUTHENTICATION is gated on column 5. It switches on both its CSV
                        // data set and the authorization manager, and its path goes to the BAFILE
                        // Argument.
                        case "BASICAUTHENTICATION":
                            if ( userDefinedVariables[i , 5] != "TRUE" )
                                continue;

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='BA from file']" , "enabled" ,
                                "true");
                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/AuthManager[@testname='HTTP Authorization Manager']" ,
                                "enabled" , "true");
                            ConsoleOutput(
                                userDefinedVariables[i , 0] + " = " + userDefinedVariables[i , 1] , true , true);

                            if ( userDefinedVariables[i , 1].StartsWith(".") )
                                userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Test Variables']/collectionProp/elementProp[@name='BAFILE']/stringProp[@name='Argument.value']" ,
                                "" , userDefinedVariables[i , 1]);
                            break;
                        case "USESECTIONACCESS":
                            // This runs even when the flag is false: every Open Document action in
                            // the project is rewritten to either "Open Document" or "Open Document
                            // with SA" before the scenario is read below.
                            DoChangeOpenDocumentActionForSectionAccess(ref configDoc , userDefinedVariables[i , 6].Equals("TRUE"));
                            ConsoleOutput(
                                userDefinedVariables[i , 0] + " = " + userDefinedVariables[i , 6] + " " +
                                userDefinedVariables[i , 1] , true , true);

                            // The SA file is configured only when column 6 is exactly TRUE. The
                            // Open Document rewrite above has already happened either way.
                            if ( userDefinedVariables[i , 6] != "TRUE" )
                                continue;

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='SectionAccess from file']" ,
                                "enabled" , "true");

                            if ( userDefinedVariables[i , 1].StartsWith(".") )
                                userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];

                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Test Variables']/collectionProp/elementProp[@name='SAFILE']/stringProp[@name='Argument.value']" ,
                                "" , userDefinedVariables[i , 1]);

                            // Recording that an SA file was set stops the HEADERFILE fallback that
                            // runs after the scenario is read.
                            sectionAccessDocSet = true;
                            break;
                        // This only records the flag, comparing without regard to case. It matters
                        // solely in regression mode, where it enables or disables the reg--
                        // ResultSaver elements.
                        case "DOSAVEBINARYFILES":

                            ConsoleOutput(
                                userDefinedVariables[i , 0] + " = " + userDefinedVariables[i , 7] , true , true);

                            if ( userDefinedVariables[i , 7].ToLowerInvariant().Equals("true") )
                                doSaveBinaryFiles = true;

                            break;
                        // Any other name with a non-empty value is written to the Test Variables
                        // Argument of the same name, after the special cases below have adjusted
                        // the value. Rows with an empty value are skipped.
                        default:
                            if ( !string.IsNullOrEmpty(userDefinedVariables[i , 1]) )
                            {
                                switch ( userDefinedVariables[i , 0] )
                                {
                                    // For example, with output t1.jmx and threadcount 10, the
                                    // value C:\logs\{SCRIPTNAME}_{THREADCOUNT}.jtl becomes
                                    // C:/logs/${__P(testInput,t1)}_${__P(vThreads,10)}.jtl.
                                    case "LOGFILE":
                                        // The substitutions are applied in order. {DATETIME} uses
                                        // the invariant culture with spaces, colons and slashes
                                        // replaced, which yields a filename-safe stamp.
                                        userDefinedVariables[i , 1] =
                                            userDefinedVariables[i , 1].Replace("\\" , "/")
                                                // Scriptname can be used for distinction if multiple samples in the same logfile
                                                .Replace("{SCRIPTNAME}" ,
                                                    "${__P(testInput," +
                                                    Path.GetFileNameWithoutExtension(Parameters.OutputFile) + ")}")
                                                .Replace("{HOSTNAME}" , "${__P(wsInput," + environmentVariables[3 , 1] + ")}")
                                                .Replace("{THREADCOUNT}" , "${__P(vThreads," + threadSettings[0 , 0] + ")}")
                                                .Replace("{RAMPUP}" , "${__P(vRampup," + threadSettings[0 , 1] + ")}")
                                                .Replace("{LOOPCOUNT}" , "${__P(vLoopCount," + threadSettings[0 , 2] + ")}")
                                                .Replace("{DURATION}" , "${__P(vDuration," + threadSettings[0 , 3] + ")}")
                                                .Replace("{DATETIME}",DateTime.Now.ToString(CultureInfo.InvariantCulture).Replace(" ","_").Replace(":",".").Replace("/","-")); // Parse time for logname

                                        break;
                                    // Each of these four names also switches on its own CSV data
                                    // set. A leading dot is anchored to the wdir property, as for
                                    // the other file paths. STANDARDRAND enables its set before
                                    // adjusting the path and the others do it after, which does
                                    // not change the result.
                                    case "STANDARDRAND":
                                        ChangeInnerTextFirst(ref templateDoc ,
                                            "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='Rand from file']" ,
                                            "enabled" , "true");
                                        if ( userDefinedVariables[i , 1].StartsWith(".") )
                                            userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];
                                        break;
                                    case "CHARTRAND":
                                        if ( userDefinedVariables[i , 1].StartsWith(".") )
                                            userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];

                                        ChangeInnerTextFirst(ref templateDoc ,
                                            "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='Chartrand from file']" ,
                                            "enabled" , "true");

                                        break;
                                    case "SEEDFILE1":
                                        if ( userDefinedVariables[i , 1].StartsWith(".") )
                                            userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];

                                        ChangeInnerTextFirst(ref templateDoc ,
                                            "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='SEEDFILE1']" ,
                                            "enabled" , "true");

                                        break;
                                    case "SEEDFILE2":
                                        if ( userDefinedVariables[i , 1].StartsWith(".") )
                                            userDefinedVariables[i , 1] = "${__P(wdir,)}\\" + userDefinedVariables[i , 1];

                                        ChangeInnerTextFirst(ref templateDoc ,
                                            "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='SEEDFILE2']" ,
                                            "enabled" , "true");

                                        break;
                                }

                                // The message shows the value after any path prefix or LOGFILE
                                // substitution.
                                ConsoleOutput(
                                    userDefinedVariables[i , 0] + " = " + userDefinedVariables[i , 1] , true , true);

                                ChangeInnerTextFirst(ref templateDoc ,
                                    "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Test Variables']/collectionProp/elementProp[@name='" +
                                    userDefinedVariables[i , 0] + "']/stringProp[@name='Argument.value']" , "" ,
                                    userDefinedVariables[i , 1]);
                            }
                            break;
                    }
                }
                #endregion

                #region  Scenario

                // Only direct children of the scenario are read here, including the TESTLOOP
                // entries themselves. Each loop's own steps are read later, when CreateScript
                // reaches that loop. The action texts already reflect the Open Document rewrite
                // done for USESECTIONACCESS.
                var actions = ReadScript(ref configDoc , "/script/scenario/generic");

                // When the scenario asks for section access but no SA file was configured, the
                // HEADERFILE value is reused as the SA file.
                if ( !sectionAccessDocSet )
                {
                    // Only top-level actions are searched, by exact action text. A false
                    // USESECTIONACCESS flag rewrites every such action to plain Open Document, and
                    // a true one sets sectionAccessDocSet, so this fallback is reached only when
                    // the project has no USESECTIONACCESS row. The copied value is the template's
                    // HEADERFILE Argument as written earlier, including any wdir prefix.
                    if ( actions.Find(action => action.Action.Equals("Open Document with SA")) != null )
                    {
                        var node = templateDoc.SelectSingleNode(
                            "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Test Variables']/collectionProp/elementProp[@name='HEADERFILE']/stringProp[@name='Argument.value']");
                        if ( node != null )
                        {
                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/CSVDataSet[@testname='SectionAccess from file']" ,
                                "enabled" , "true");
                            ChangeInnerTextFirst(ref templateDoc ,
                                "/jmeterTestPlan/hashTree/hashTree/Arguments[@testname='Test Variables']/collectionProp/elementProp[@name='SAFILE']/stringProp[@name='Argument.value']" ,
                                "" , node.InnerText);
                        }
                    }
                }

                // Regression mode enables all template elements whose testname starts with
                // 'reg--'. ResultSaver follows the DOSAVEBINARYFILES setting instead.
                if ( scriptIsRegression )
                {
                    // LoadController
                    ChangeInnerTextAll(ref templateDoc ,
                        "//Arguments[starts-with(@testname, 'reg--')]" , "enabled" , "true");
                    ChangeInnerTextAll(ref templateDoc , "//HTTPSampler[starts-with(@testname, 'reg--')]" , "enabled" ,
                        "true");
                    ChangeInnerTextAll(ref templateDoc ,
                        "//HTTPSamplerProxy[starts-with(@testname, 'reg--')]" , "enabled" , "true");
                    ChangeInnerTextAll(ref templateDoc , "//IfController[starts-with(@testname, 'reg--')]" , "enabled" ,
                        "true");
                    ChangeInnerTextAll(ref templateDoc ,
                        "//BeanShellSampler[starts-with(@testname, 'reg--')]" , "enabled" , "true");
                    ChangeInnerTextAll(ref templateDoc ,
                        "//BeanShellPostProcessor[starts-with(@testname, 'reg--')]" , "enabled" , "true");
                    ChangeInnerTextAll(ref templateDoc ,
                        "//BeanShellPreProcessor[starts-with(@testname, 'reg--')]" , "enabled" , "true");
                    ChangeInnerTextAll(ref templateDoc , "//RegexExtractor[starts-with(@testname, 'reg--')]" , "enabled" ,
                        "true");
                    ChangeInnerTextAll(ref templateDoc ,
                        "//XPathExtractor[starts-with(@testname, 'reg--')]" , "enabled" , "true");
                    ChangeInnerTextAll(ref templateDoc ,
                        "//ForeachController[starts-with(@testname, 'reg--')]" , "enabled" , "true");
                    ChangeInnerTextAll(ref templateDoc , "//CounterConfig[starts-with(@testname, 'reg--')]" , "enabled" ,
                        "true");
                    ChangeInnerTextAll(ref templateDoc , "//ResultSaver[starts-with(@testname, 'reg--')]" , "enabled" ,
                        doSaveBinaryFiles.ToString(
                            CultureInfo.InvariantCulture));
                    ChangeInnerTextAll(ref templateDoc ,
                        "//ResponseAssertion[starts-with(@testname, 'reg--')]" , "enabled" , "true");

                    // TESTNAME is the output file's base name, so t1.jmx gives t1. These Argument
                    // paths carry no testname, so each one matches the first Arguments element
                    // holding that name.
                    ChangeInnerTextFirst(ref templateDoc ,
                        "/jmeterTestPlan/hashTree/hashTree/Arguments/collectionProp/elementProp[@name='RESULTDIR']/stringProp[@name='Argument.value']" ,
                        "" ,
                        "..\\RegressionResults");

                    ChangeInnerTextFirst(ref templateDoc ,
                        "/jmeterTestPlan/hashTree/hashTree/Arguments/collectionProp/elementProp[@name='TESTNAME']/stringProp[@name='Argument.value']" ,
                        "" ,
                        Path.GetFileNameWithoutExtension(Parameters.OutputFile));

                    // THREAD_ITERATION gets the same property-wrapped loop count as the
                    // ThreadGroup's loop controller.
                    ChangeInnerTextFirst(ref templateDoc ,
                        "/jmeterTestPlan/hashTree/hashTree/Arguments/collectionProp/elementProp[@name='THREAD_ITERATION']/stringProp[@name='Argument.value']" ,
                        "" ,
                        "${__P(vLoopCount," + threadSettings[0 , 2] + ")}");
                }

                ConsoleOutput(
                    Environment.NewLine + "Adding scenario" + (Parameters.Verbosive ? ":" : "") , true , false);
                // This must run after the user variables are read, because the USESECTIONACCESS
                // handling rewrites the configDoc actions that CreateScript clones.
                CreateScript(actions , ref templateDoc , ref configDoc);

                // Removal runs last, so elements enabled during generation are kept.
                if ( Parameters.Remove )
                {
                    ConsoleOutput(Environment.NewLine + "Removing disabled objects:" , true , true);
                    RemoveDisabledNodes(ref templateDoc);
                }

                // Indent = true re-indents the whole plan on writing.
                var settings = new XmlWriterSettings { Indent = true };
                ConsoleOutput(
                    string.Format("{1}Writing: {0}..." , Parameters.OutputFile , Environment.NewLine) , false , false);
                var writer = XmlWriter.Create(Parameters.OutputFile , settings);
                templateDoc.WriteTo(writer);
                writer.Close();
                ConsoleOutput(" Finished!" , true , false);
                #endregion
            }
            catch ( Exception ex )
            {
                ConsoleOutput("ERROR: Generation failed!!! " + Environment.NewLine + ex.Message , true , false);
            }
        }

        /// <summary>
        /// exit program with error message and optional error code.
        /// </summary>
        /// <param name="errorMSg"></param>
        /// <param name="exitCode">exitCode=-1 is default.</param>
        private static void ExitWithError(string errorMSg = "ERROR: Generation failed!!!" , int exitCode = -1)
        {
            // The message still passes through ConsoleOutput, so with -s it is hidden and only the
            // exit code reports the failure.
            ConsoleOutput(errorMSg , true , false);
            Environment.Exit(exitCode);
        }

        /// <summary>
        /// Returns name/value rows for the Environment Settings Arguments, or null when the
        /// Sense1.0 settings are incomplete. The row count depends on the branch taken: six for
        /// Sense1.0 and seven for a document URL.
        /// </summary>
        private static string[,] GetEnvironmentVariables(XmlDocument configDoc)
        {
            // Rows are addressed by position elsewhere: row 3 must stay WEBSERVER, because the
            // LOGFILE {HOSTNAME} substitution reads environmentVariables[3,1].
            var environmentVariables = new string[5 , 2];

            // Sense
            if ( Parameters.Version == "Sense1.0" )
            {
                // For Sense1.0 the connection comes from the app element's server, port and
                // appname attributes. All three must exist but may be empty, and protocol is
                // optional.
                var dataNode = configDoc.SelectSingleNode("/script/settings/app");
                if ( dataNode?.Attributes == null )
                {
                    ConsoleOutput("ERROR: Incorrect xml definition for version Sense1.0" , true , false);
                    return null;
                }

                foreach ( var settingName in new[] { "server" , "port" , "appname" } )
                {
                    if ( dataNode.Attributes[settingName] == null )
                    {
                        ConsoleOutput("ERROR: Sense1.0 " + settingName + " missing in xml definition." , true , false);
                        return null;
                    }
                }

                // Every value is wrapped in ${__P(name,default)}, so a JMeter property given at
                // run time overrides what the project file supplied.
                var hostKey = "${__P(wsInput," + dataNode.Attributes["server"].Value + ")}";

                var localPortNumberString = dataNode.Attributes["port"].Value;
                Int32 localPortNumber;
                // A missing, non-numeric or non-positive port falls back to 443.
                if ( string.IsNullOrWhiteSpace(localPortNumberString) ||
                     !Int32.TryParse(localPortNumberString , out localPortNumber) || localPortNumber < 1 )
                {
                    ConsoleOutput("WARNING: illegal port value, defaulting to 443" , true , false);
                    // For example, a port of 0 or abc prints the warning and ends up as
                    // ${__P(portInput,443)}.
                    localPortNumberString = "443";
                }

                localPortNumberString = "${__P(portInput," + localPortNumberString + ")}";

                var localDocFileName = "${__P(docInput," + dataNode.Attributes["appname"].Value + ")}";

                // A present protocol attribute is used as it is, even when empty. Only an absent
                // one defaults to https.
                var localProtocol = dataNode.Attributes["protocol"] == null
                    ? "https"
                    : dataNode.Attributes["protocol"].Value;

                // In this mode PATH and SERVER stay empty, and there is no ORIGINALDOC row.
                environmentVariables = new[,]
                                           {
                { "PATH" , ""},
                { "DOCUMENT" , localDocFileName},
                {"SERVER" , ""},
                { "WEBSERVER" , hostKey},
                { "PORTNUMBER" , localPortNumberString},
                { "PROTOCOL" , localProtocol}
            };
            }
            else if ( configDoc.SelectSingleNode("/script/settings/document") != null )
            {
                // Backslashes and %5C are turned into forward slashes, and &amp; is unescaped,
                // before the Uri is parsed and the query string is scanned.
                var localServer =
                    ReadString(ref configDoc , "/script/settings/document" , "url" , false)
                        .Replace("&amp;" , "&")
                        .Replace("%5C" , "/")
                        .Replace("\\" , "/");

                // new Uri throws on a URL it cannot parse. Nothing here catches it, so it ends in
                // Main's final catch. Port is either the explicit port or the scheme's default,
                // for example 80 for http.
                var localUri = new Uri(localServer);

                var webserver = "${__P(wsInput," + localUri.Host + ")}";
                var portNumber = "${__P(portInput," + localUri.Port.ToString(CultureInfo.InvariantCulture) + ")}";
                // Without document or host in the query string, these keep empty property
                // defaults.
                var originalDoc = "${__P(docInput,)}";
                var serverName = "${__P(srvInput,)}";
                var protocol = localUri.Scheme;
                // Parse out connection parameters from URL string

                var matches = System.Text.RegularExpressions.Regex.Matches(localServer ,
                    @"[\?&](?<name>[^&=]+)=(?<value>[^&=]+)" ,
                    System.Text.RegularExpressions.RegexOptions.IgnoreCase);

                foreach ( System.Text.RegularExpressions.Match match in matches )
                {
                    switch ( match.Groups["name"].Value.ToLower() )
                    {
                        case "document":
                            originalDoc = "${__P(docInput," + match.Groups["value"].Value + ")}";
                            break;

                        // Server name
                        case "host":
                            serverName = "${__P(srvInput," + match.Groups["value"].Value + ")}";
                            break;
                    }
                }

                environmentVariables = new[,]
                                           {
                { "PATH" , serverName + "|"}, // using ugly hack ("|") for filtering string
                { "DOCUMENT" , originalDoc},
                {"SERVER" , serverName},
                { "WEBSERVER" , webserver},
                { "PORTNUMBER" , portNumber},
                { "ORIGINALDOC" , originalDoc},
                { "PROTOCOL",protocol}
            };
            }
            // When the project has neither Sense1.0 settings nor a document element, the initial
            // 5-by-2 array of nulls is returned rather than null, so Main carries on with it.
            return environmentVariables;
        }

        /// <summary>
        /// Emits the actions of one scenario level in order, each followed by the extractor for the
        /// step after it, and recurses into the child steps of TESTLOOP entries. The list entries
        /// are changed in place: GroupType, Extractor and NextObjectId are set while an entry is
        /// handled as next and again when it is current.
        /// </summary>
        private static void CreateScript(IList<ActionMethod> script , ref XmlDocument mySourceDoc , ref XmlDocument configDoc ,
            int loopNumber = 0 , int loopLevel = 0)
        {
            // Holds an extractor deferred by one step. Take actions A, M (MultiBox, extractor
            // Values) and B. While A is current, Values moves here and M is cloned as the
            // extractor template named plain MultiBox. On the next pass M is cloned as an action
            // and then, as extractor MultiBox Values, after the last MB click sampler.
            var extractor = "";
            // True only in recursive calls, because the top-level call starts with loopNumber 0
            // and each loop recursion passes at least 1.
            var partOfLoop = loopNumber > 0;

            // for all actions in the sourcedocument
            for ( var i = 0 ; i < script.Count ; i++ )
            {
                // Each step looks at its neighbours. The next action's extractor is emitted
                // straight after the current action, so the extractor lands beneath that action's
                // request.
                var previous = i > 0 ? script[i - 1] : null;
                var current = script[i];
                var next = i < script.Count - 1 ? script[i + 1] : null;

                // print current action
                current.GroupType = XPathType.GenericAction;
                CloneNode(ref mySourceDoc , current);

                // there is potential extractor in this action - print extractor directly after action
                if ( !string.IsNullOrEmpty(extractor) )
                {
                    current.GroupType = XPathType.GenericExtractor; // used in resultextraction output
                    current.Extractor = extractor;
                    current.NextObjectId = "";
                    CloneNode(ref mySourceDoc , current);
                    extractor = "";
                }

                // if there is an extractor, specify output to be generated, and reset repeat count
                if ( !string.IsNullOrEmpty(next?.Controller) )
                {
                    // edge cases pertaining to MultiBox and SearchObject selections
                    if ( object.Equals(next.Action , "MultiBox") || object.Equals(next.Action , "SearchObject") ||
                         object.Equals(next.Action , "Add Note") )
                    {
                        extractor = next.Extractor;
                        // Clearing next.Extractor stops the same extractor text from being emitted
                        // twice: once as deferred here and once through the normal path.
                        next.Extractor = "";
                    }

                    // From here on next counts as an extractor, so its Controller becomes Action
                    // plus Extractor. ListBox with extractor Values gives ListBox Values, the
                    // testname looked up in the extractors group.
                    next.GroupType = XPathType.GenericExtractor;
                    // if the previous is a timerobject it's assumed to be a wait delay for an object selection. Get the id from previouos action in order to keep controller-actions together with the correct extractor-controller
                    if ( previous != null && current.Action.StartsWith("Timer Delay") &&
                         next.Action.Equals("ListBox") &&
                         previous.Action.Equals("Change Sheet") )
                    {
                        // For the rest of this iteration current is the Change Sheet step. Its
                        // action contains neither Open Document nor TESTLOOP, so the checks below
                        // skip it.
                        current = previous;
                    }

                    // current goes along as prev so that CloneNode can route a ListBox extractor
                    // that follows Change Sheet.
                    CloneNode(ref mySourceDoc , next , current);

                    // do we have a ChartContainer or Chart selection?
                    if ( object.Equals(next.Action , "Chart") )
                    {
                        // tmpAction is the same object as next, not a copy. GroupType and Action
                        // changed here remain on next when the loop reaches it as current.
                        var tmpAction = next;
                        // The same Controller text is cloned again from the extractors group, this
                        // time as a chart extractor attached after the last request sampler
                        // instead of the poll sampler.
                        tmpAction.GroupType = XPathType.ChartExtractor;
                        tmpAction.Action = "Chart";
                        CloneNode(ref mySourceDoc , tmpAction);
                    }
                    else if ( object.Equals(next.Action , "Chart Container") )
                    {
                        var tmpAction = next;
                        tmpAction.GroupType = XPathType.ChartExtractor;
                        tmpAction.Action = "Chart Container";
                        CloneNode(ref mySourceDoc , tmpAction);
                    }
                }

                // if we we're doing a regression, and the current action is a doc open, insert creation of the xml file for storing objects
                if ( current.Action.Contains("Open Document") &&
                     Parameters.Type.Equals(REGRESSION_SCRIPT) )
                {
                    // The two reg-- actions follow the Open Document step and the extractor just
                    // emitted for the step after it, so each document open creates the regression
                    // file.
                    var myAction = new ActionMethod()
                    {
                        GroupType = XPathType.GenericAction ,
                        Action = "reg-- If Controller (create file)"
                    };
                    CloneNode(ref mySourceDoc , myAction);

                    myAction = new ActionMethod()
                    {
                        GroupType = XPathType.GenericAction ,
                        Action = "reg-- BeanShell - Store objects for Open Doc"
                    };
                    CloneNode(ref mySourceDoc , myAction);
                }

                // check for loops
                if ( current.Action.Contains("TESTLOOP") )
                {
                    // loopNumber counts TESTLOOP entries seen in this call and is passed by value
                    // into the recursion. The XPath [n] picks the n-th TESTLOOP directly under the
                    // scenario, so only one nesting level is addressed this way.
                    loopNumber++;
                    // IsLoop is true only for steps read from a loop body.
                    if ( current.IsLoop )
                    {
                        loopLevel++;
                    }

                    // For example, the third TESTLOOP met at top level gives loopNumber 3 and the
                    // path /script/scenario/generic[@action='TESTLOOP'][3]/generic.
                    var loopActions = ReadScript(ref configDoc ,
                        "/script/scenario/generic[@action='TESTLOOP'][" + loopNumber + "]/generic" , true);

                    // The child steps carry IsLoop, so CloneNode places them under the TESTLOOP
                    // controller just emitted rather than at the end of the target group.
                    CreateScript(loopActions , ref mySourceDoc , ref configDoc , loopNumber , loopLevel);
                }
            }

            if ( Parameters.Type.Equals(REGRESSION_SCRIPT) )
            {
                // The closing write runs once, after the top-level call's actions, and never
                // inside a loop recursion, so the regression file gets exactly one closing tag.
                if ( !partOfLoop )
                {
                    var myaction = new ActionMethod()
                    {
                        GroupType = XPathType.GenericAction ,
                        Action = "reg-- If Controller (write closing tag to file)"
                    };
                    CloneNode(ref mySourceDoc , myaction);
                }
            }
        }

        /// <summary>
        /// Returns one row per matched node and one column per requested attribute, with absent
        /// attributes left null. An exception partway through returns the rows filled so far.
        /// </summary>
        private static string[,] ReadConfig(ref XmlDocument xmldoc , string xpath , string[] attribs)
        {
            var nodeList = xmldoc.SelectNodes(xpath);
            var nodes = 0;

            if ( nodeList != null )
            {
                // One row is created per matched node. A project without the element yields a
                // 0-row array rather than null, which Main reads as missing thread settings or as
                // no user variables.
                var nodeValues = new string[nodeList.Count , attribs.Length];
                try
                {
                    foreach ( XmlNode xn in nodeList )
                    {
                        for ( var i = 0 ; i < attribs.Length ; i++ )
                            if ( xn.Attributes?[attribs[i]] != null )
                                nodeValues[nodes , i] = xn.Attributes[attribs[i]].Value;
                        nodes++;
                    }
                }
                catch ( Exception ex )
                {
                    ConsoleOutput("ERROR: " + ex.Message , true , false);
                }

                return nodeValues;
            }
            return null;
        }

        private static void DoChangeOpenDocumentActionForSectionAccess(ref XmlDocument xmldoc , bool useSectionAccess)
        {
            // With useSectionAccess false, an existing Open Document with SA is turned back into
            // plain Open Document, so the flag decides every matched open action.
            var replaceString = "Open Document" + (useSectionAccess ? " with SA" : "");

            try
            {
                //Select all nodes where 'Open document' is contained in the tag witrh action so that should also match 'Open Document with SA'
                var nodes = xmldoc.SelectNodes("script/scenario/generic[contains(@action, 'Open Document')]");
                if ( nodes != null )
                    foreach ( XmlNode node in nodes )
                        if ( node.Attributes != null )
                            node.Attributes["action"].Value = replaceString;
            }
            catch ( Exception ex )
            {
                ConsoleOutput("ERROR: " + ex.Message , true , false);
            }
        }

        private static string SetMethodPropertyFromAttribute(string attrib , XmlNode node , string defaultValue = "")
        {
            // defaultValue is returned only when the node or the attribute is absent. A present
            // but empty attribute returns "", so nbrselectedx="" does not fall back to 1.
            if ( node?.Attributes?[attrib] == null )
            {
                return defaultValue;
            }

            return node.Attributes[attrib].Value;
        }

        private static List<ActionMethod> ReadScript(ref XmlDocument xmldoc , string xpath , bool isLoop = false)
        {
            // The result keeps document order, which CreateScript relies on for its previous/next
            // pairing.
            var nodeList = xmldoc.SelectNodes(xpath);
            var actionList = new List<ActionMethod>();
            try
            {
                for ( var i = 0 ; i < nodeList.Count ; i++ )
                {
                    var node = nodeList[i];
                    var action = new ActionMethod();

                    // An entry counts as enabled unless its enabled attribute is exactly "FALSE"
                    // or "0". Disabled entries are skipped entirely and never become actions.
                    if ( node.Attributes["enabled"] == null ||
                         !(node.Attributes["enabled"].Value.Equals("FALSE") ||
                           node.Attributes["enabled"].Value.Equals("0")) )
                    {
                        action.GroupType = XPathType.GenericAction;
                        action.Action = SetMethodPropertyFromAttribute("action" , node);
                        action.Extractor = SetMethodPropertyFromAttribute("extractor" , node);
                        action.ObjectId = SetMethodPropertyFromAttribute("objectid" , node);
                        action.Value = SetMethodPropertyFromAttribute("value" , node);

                        // TIMER
                        action.Timer = node.Attributes["timer"] != null
                            ? node.Attributes["timer"].Value
                            : (node.Attributes["min"] != null
                                ? node.Attributes["min"].Value
                                : node.Attributes["average"] != null
                                    ? node.Attributes["average"].Value
                                    : node.Attributes["delay"] != null ? node.Attributes["delay"].Value : "");

                        // Timer took the first attribute present among timer, min, average and
                        // delay, already multiplied by 1000 as text. Without a deviation
                        // attribute, deviation is max minus the timer in seconds: min 2 and max 5
                        // give Timer 2000, then 2000 / 1000 = 2, 5 - 2 = 3, and Deviation 3000. If
                        // max or the timer is not an integer, Deviation is empty.
                        int max , timer;
                        action.Deviation = node.Attributes["deviation"] != null
                            ? node.Attributes["deviation"].Value
                            : node.Attributes["max"] != null && int.TryParse(node.Attributes["max"].Value , out max) &&
                              int.TryParse(action.Timer , out timer)
                                ? (max - timer / 1000).ToString(CultureInfo.InvariantCulture)
                                : "";

                        // LABEL
                        action.Label = node.Attributes["label"] != null ? node.Attributes["label"].Value : "";

                        // RANDOM SELECTION
                        action.NbrSelected = SetMethodPropertyFromAttribute("nbrselected" , node);
                        // These fields default to "1", or to "TRUE"/"FALSE", so the script
                        // placeholders never receive an empty value when the attribute is absent.
                        action.NbrSelectedX = SetMethodPropertyFromAttribute("nbrselectedx" , node , "1");
                        action.NbrSelectedY = SetMethodPropertyFromAttribute("nbrselectedy" , node , "1");
                        action.PositionId = SetMethodPropertyFromAttribute("positionid" , node , "1");
                        action.SelectInSequence = SetMethodPropertyFromAttribute("selectinsequence" , node , "TRUE");
                        action.MinNbrSelections = SetMethodPropertyFromAttribute("minnbrselections" , node , "1");
                        action.MaxNbrSelections = SetMethodPropertyFromAttribute("maxnbrselections" , node);
                        action.SelectMethod = SetMethodPropertyFromAttribute("selectmethod" , node);

                        // CHART CONTAINER
                        action.ContainerId = SetMethodPropertyFromAttribute("containerid" , node);

                        // LISTBOX VALUE BY ID
                        action.ValueById = SetMethodPropertyFromAttribute("valuebyid" , node , "FALSE");

                        // SEARCHOBJECT STRING
                        action.SearchString = SetMethodPropertyFromAttribute("searchstring" , node);
                        action.SearchFromFile = SetMethodPropertyFromAttribute("searchfromfile" , node);

                        //ADD NOTE
                        action.NotesFromFile = SetMethodPropertyFromAttribute("notesfromfile", node);
                        action.NoteString = SetMethodPropertyFromAttribute("notestring", node);

                        // BOOKMARKNAME
                        action.Bookmarkname = SetMethodPropertyFromAttribute("bookmarkName" , node);

                        // STANDARDACTION
                        action.StandardAction = SetMethodPropertyFromAttribute("stdnAction" , node);

                        // A Chart with a containerid becomes action Chart Container. Any other
                        // action with a containerid gets Container appended to its extractor, so
                        // Values becomes Values Container and an empty extractor becomes
                        // Container.
                        action.IsLoop = isLoop;

                        // chart container
                        if ( action.Action.Equals("Chart") && !string.IsNullOrEmpty(action.ContainerId) )
                            action.Action = "Chart Container";
                        else if ( !string.IsNullOrEmpty(action.ContainerId) )
                            action.Extractor =
                                (string.IsNullOrWhiteSpace(action.Extractor) ? "" : action.Extractor + " ") +
                                "Container";

                        // chart selection
                        if ( action.Action.Equals("Cycle Chart") || action.Action.Equals("Cycle StraightTable") )
                        {
                            // Cycle Chart with extractor Bar becomes action Cycle Chart Bar with
                            // no extractor. Its Controller is then Cycle Chart Bar whether it is
                            // handled as an action or as an extractor.
                            action.Action = action.Action + " " + action.Extractor;
                            action.Extractor = "";
                        }

                        // next
                        try
                        {
                            // The following node in the matched list supplies NextObjectId, even
                            // when that node is disabled. At the last index, or when that node
                            // lacks objectid, the exception is swallowed and the value stays
                            // empty.
                            node = nodeList[i + 1];
                            action.NextObjectId = node.Attributes["objectid"].Value;
                        }
                        catch
                        {
                            action.NextObjectId = "";
                        }

                        // add method to collection
                        actionList.Add(action);
                    }
                }
            }
            catch ( Exception ex )
            {
                // An exception stops the reading, and the actions collected so far are returned.
                ConsoleOutput("ERROR: " + ex.Message , true , false);
            }

            return actionList;
        }

        /// <summary>
        /// Returns "" for a missing node or attribute. An empty attribute name returns the node's
        /// inner text.
        /// </summary>
        private static string ReadString(ref XmlDocument xmldoc , string xpath , string attribs ,
            bool suppressError = false)
        {
            var output = "";
            try
            {
                var node = xmldoc.SelectSingleNode(xpath);
                if ( node == null )
                    return "";

                // An empty attribute name reads the node's text, which is how the template's
                // TestPlan comment is read.
                if ( string.IsNullOrEmpty(attribs) )
                {
                    output = node.InnerText;
                }
                else if ( node.Attributes != null )
                {
                    var attribute = node.Attributes[attribs];
                    if ( attribute != null )
                        output = attribute.Value;
                    else if ( !suppressError )
                        ConsoleOutput("ERROR: Attribute missing - " + attribs , true , false);
                }
            }
            catch ( Exception ex )
            {
                if ( !suppressError )
                    ConsoleOutput("ERROR: " + ex.Message , true , false);
            }

            return output;
        }

        /// <summary>
        /// Changes only the first match. A missing node gives a warning and leaves the document
        /// unchanged, and a missing attribute on the node throws and is reported as an error.
        /// </summary>
        private static void ChangeInnerTextFirst(ref XmlDocument xmldoc , string xpath , string attribs ,
            string newValue)
        {
            try
            {
                var node = xmldoc.SelectSingleNode(xpath);

                if ( node == null )
                {
                    ConsoleOutput("WARNING: Node not found xpath=" + xpath , true , false);
                    return;
                }

                if ( string.IsNullOrEmpty(attribs) )
                {
                    // Assigning InnerText stores the value as text, with any markup characters
                    // escaped, rather than parsing it.
                    node.InnerText = newValue;
                }
                else
                {
                    if ( node.Attributes == null )
                    {
                        ConsoleOutput("WARNING: node has no attributes. xpath=" + xpath , true , false);
                        return;
                    }

                    node.Attributes[attribs].Value = newValue;
                }
            }
            catch ( Exception ex )
            {
                ConsoleOutput("ERROR: " + ex.Message , true , false);
            }
        }

        private static void ChangeInnerTextAll(ref XmlDocument xmldoc , string xpath , string attribs ,
            string newValue)
        {
            try
            {
                // The same value is applied to every match, and an empty attribute name replaces
                // each node's text instead. A match without the named attribute throws, and the
                // catch then stops the remaining updates.
                var nodeList = xmldoc.SelectNodes(xpath);

                if ( nodeList == null ) return;

                foreach ( XmlNode node in nodeList )
                {
                    if ( string.IsNullOrEmpty(attribs) )
                    {
                        node.InnerText = newValue;
                    }
                    else
                    {
                        // A node with no attributes ends the whole update, so later matches keep
                        // their old values.
                        if ( node.Attributes == null )
                        {
                            ConsoleOutput("ERROR: (ChangeInnerTextAll) node: " + node.Name + " hade no attributes" ,
                                true , false);
                            return;
                        }

                        node.Attributes[attribs].Value = newValue;
                    }
                }
            }
            catch ( Exception ex )
            {
                ConsoleOutput("Error: " + ex.Message , true , false);
            }
        }

        private static void CloneNode(ref XmlDocument doc , ActionMethod current , ActionMethod prev = null)
        {
            // Actions are cloned from the ActionsGroup thread group and both extractor kinds from
            // ExtractorsGroup. Every target path below starts from TargetGroup.
            var sourceThreadGroup = Parameters.ActionsGroup;

            // pick extractor template
            if ( current.GroupType == XPathType.GenericExtractor || current.GroupType == XPathType.ChartExtractor )
            {
                sourceThreadGroup = Parameters.ExtractorsGroup;
            }

            if ( doc.DocumentElement == null )
            {
                ConsoleOutput("ERROR: Cloning node failed, DocumentElement not found, " + current.Controller ,
                    true , false);
                return;
            }

            // This XPath picks the template element whose testname equals the controller name,
            // looked up under the hashTree that follows the source ThreadGroup. Actions use
            // ActionsGroup and extractors use ExtractorsGroup.
            var sourceNode = "/jmeterTestPlan/hashTree/hashTree/ThreadGroup[@testname='" +
                             sourceThreadGroup + "']/following::hashTree/*[@testname='" +
                             current.Controller + "']";

            // following::hashTree gives the first hashTree after the ThreadGroup in document
            // order, which is the sibling holding that group's elements.
            var sourceThread = doc.DocumentElement.SelectSingleNode(
                "/jmeterTestPlan/hashTree/hashTree/ThreadGroup[@testname='" + sourceThreadGroup +
                "']/following::hashTree");

            if ( sourceThread == null )
            {
                ConsoleOutput("ERROR: Cloning node failed, sourceThread not found, " + current.Controller , true ,
                    false);
                return;
            }

            // Clone this node from the source tree
            if ( sourceThread.SelectSingleNode("*[@testname='" + current.Controller + "']") != null )
            {
                var targetNode = "/jmeterTestPlan/hashTree/hashTree/ThreadGroup[@testname='" +
                                 Parameters.TargetGroup +
                                 "']/following::hashTree";

                // Loop bodies go under the last TESTLOOP LoopController in the target group. This
                // relies on CreateScript emitting the loop controller before recursing into its
                // children.
                if ( current.IsLoop )
                {
                    targetNode = "(" + targetNode + "/LoopController[@testname='TESTLOOP'])[last()]/following::hashTree";
                }

                // Only extractors change the target. Actions go to the target group's hashTree, or
                // to the last TESTLOOP's hashTree for loop steps.
                switch ( current.GroupType )
                {
                    case XPathType.GenericExtractor:

                        if ( current.Controller.StartsWith("MultiBox ") )
                        {
                            // MultiBox, SearchObject and Add Note extractors attach after the last
                            // sampler of the matching input step. This is why CreateScript defers
                            // their extractor by one action.
                            targetNode =
                                "(/jmeterTestPlan/hashTree/hashTree/ThreadGroup[@testname='" +
                                Parameters.TargetGroup +
                                "']/following::hashTree/HTTPSamplerProxy[@testname='MB click'])[last()]/following::hashTree";
                        }
                        else if ( current.Controller.StartsWith("SearchObject ") )
                        {
                            targetNode =
                                "(/jmeterTestPlan/hashTree/hashTree/ThreadGroup[@testname='" +
                                Parameters.TargetGroup +
                                "']/following::hashTree/HTTPSamplerProxy[@testname='Searchstring input'])[last()]/following::hashTree";
                        }
                        else if ( current.Controller.StartsWith("Add Note ") )
                        {
                            targetNode =
                                "(/jmeterTestPlan/hashTree/hashTree/ThreadGroup[@testname='" +
                                Parameters.TargetGroup +
                                "']/following::hashTree/HTTPSamplerProxy[@testname='Add Note Input'])[last()]/following::hashTree";
                        }
                        else if ( current.Controller.StartsWith("ListBox ") )
                        {
                            // A ListBox reached straight after Change Sheet attaches to a
                            // different poll sampler than other ListBox selections when the
                            // version is "Sense1.0"; otherwise both use the same 'Poll' sampler.
                            if ( prev != null && prev.Action.Equals("Change Sheet") )
                            {
                                targetNode = string.Format(Parameters.Version == "Sense1.0"
                                                               ? "({0}/com.qlikview.jmeter.ws.basicsampler.ResponseSampler[@testname='Poll_B'])[last()]/following::hashTree"
                                                               : "({0}/HTTPSamplerProxy[@testname='Poll'])[last()]/following::hashTree" ,
                                    targetNode);
                            }
                            else
                            {
                                targetNode = string.Format(Parameters.Version == "Sense1.0"
                                                               ? "({0}/com.qlikview.jmeter.ws.basicsampler.ResponseSampler[@testname='Poll_A'])[last()]/following::hashTree"
                                                               : "({0}/HTTPSamplerProxy[@testname='Poll'])[last()]/following::hashTree" ,
                                    targetNode);
                            }
                        }
                        else
                        {
                            // Every other extractor goes after the most recent poll sampler, which
                            // is Poll_A for Sense1.0 and Poll otherwise.
                            targetNode = string.Format(Parameters.Version == "Sense1.0"
                                                           ? "({0}/com.qlikview.jmeter.ws.basicsampler.ResponseSampler[@testname='Poll_A'])[last()]/following::hashTree"
                                                           : "({0}/HTTPSamplerProxy[@testname='Poll'])[last()]/following::hashTree" ,
                                targetNode);
                        }
                        break;
                    case XPathType.ChartExtractor:
                        // [last()] targets the most recently appended request sampler, so chart
                        // extractors must be cloned immediately after the action that produced
                        // that request.
                        targetNode = "(" + targetNode + "/HTTPSamplerProxy[contains(@testname, 'Request')])[last()]/following::hashTree"; //must contain 'Request' (can be 'Request of 'Chart Request'
                        break;
                }

                try
                {
                    switch ( current.GroupType )
                    {
                        case XPathType.GenericAction:

                            // The label, when set, is printed in place of the controller name.
                            // This line appears in verbose mode only.
                            ConsoleOutput(!string.IsNullOrEmpty(current.Label) ? current.Label : current.Controller , true ,
                                true);

                            // clone newnode
                            var newNode = doc.DocumentElement.SelectSingleNode(sourceNode)?.CloneNode(true);

                            // SelectSingleNode(".") returns the clone itself, so newNode and
                            // newNodeTestName refer to the same element.
                            var newNodeTestName = newNode?.SelectSingleNode(".");

                            // add timer or objectid value
                            var identifier = "";
                            // An object id gives an identifier such as " [LB01]". A Timer
                            // controller with Timer 5000 and Deviation 2000 gives " [5000,2000]",
                            // or " [5000]" without a deviation.
                            if ( !string.IsNullOrEmpty(current.ObjectId) &&
                                 !current.Controller.Contains("Timer") )
                            {
                                identifier = " [" + current.ObjectId + "]";
                            }
                            else if ( current.Controller.Contains("Timer") &&
                                      !string.IsNullOrEmpty(current.Timer) )
                            {
                                identifier = " [" + current.Timer + (!string.IsNullOrEmpty(current.Deviation) ? "," : "") +
                                             current.Deviation + "]";
                            }

                            // use the label as name of the action if available
                            if ( !string.IsNullOrEmpty(current.Label) && current.Controller != "TESTLOOP" &&
                                 newNodeTestName?.Attributes != null )
                            {
                                // _actionSequenceNumber is static and grows across the whole run,
                                // recursion included, so every renamed element gets a unique " #n"
                                // suffix in emission order.
                                newNodeTestName.Attributes["testname"].Value = current.Label + " #" +
                                                                               Convert.ToString(++_actionSequenceNumber);
                            }
                            // add identification to transactioncontroller-name
                            else if ( !string.IsNullOrEmpty(identifier) && newNodeTestName?.Attributes != null )
                            {
                                // For example, testname ListBox with ObjectId LB01 and the counter
                                // at 6 becomes ListBox [LB01] #7.
                                newNodeTestName.Attributes["testname"].Value = newNodeTestName.Attributes["testname"].Value +
                                                                               identifier + " #" +
                                                                               Convert.ToString(++_actionSequenceNumber);
                            }
                            else if ( string.IsNullOrEmpty(identifier) &&
                                      current.Controller != "TESTLOOP" &&
                                      !current.Controller.StartsWith("reg-- If Controller") &&
                                      newNodeTestName?.Attributes != null )
                            {
                                newNodeTestName.Attributes["testname"].Value = newNodeTestName.Attributes["testname"].Value + " #" +
                                                                               Convert.ToString(++_actionSequenceNumber);
                            }

                            // delete previously inserted loop value, and use local value instead
                            var loopModifyNode = newNodeTestName?.Attributes != null
                                ? newNodeTestName.SelectSingleNode("/stringProp[@name='LoopController.loops']")
                                : null;
                            if ( loopModifyNode != null )
                            {
                                loopModifyNode.InnerText = current.Value;
                            }

                            // special handling of loops for the regression case
                            var targetNodeResetNode = doc.DocumentElement.SelectSingleNode(targetNode);
                            targetNodeResetNode =
                                targetNodeResetNode?.SelectSingleNode("BeanShellSampler[@testname='reg-- TestLoop Counter - reset']");
                            XmlNode insertAfterNode = null;

                            // In regression mode, when the target contains the loop-counter reset
                            // sampler, the action is inserted before that sampler so the reset
                            // stays last in the loop. Its hashTree is later inserted right after
                            // the action.
                            if ( Parameters.Type.Equals(REGRESSION_SCRIPT) && targetNodeResetNode != null )
                            {
                                var targetNodeForAppendNode = doc.DocumentElement.SelectSingleNode(targetNode);
                                insertAfterNode = targetNodeForAppendNode != null && newNode != null
                                    ? targetNodeForAppendNode.InsertBefore(newNode , targetNodeResetNode)
                                    : null;
                            }
                            else
                            {
                                // Outside that case the element and its hashTree are both appended
                                // at the end, keeping the element/hashTree pairing.
                                var targetNodeForAppendNode = doc.DocumentElement.SelectSingleNode(targetNode);
                                if ( targetNodeForAppendNode != null && newNode != null )
                                    targetNodeForAppendNode.AppendChild(newNode);
                            }

                            // clone HashTree

                            newNode = doc.DocumentElement.SelectSingleNode(sourceNode + "/following::hashTree")?.CloneNode(true);
                            if ( newNodeTestName != null && newNode != null && newNodeTestName.SelectSingleNode("stringProp[@name='LoopController.loops']") !=
                                null )
                            {
                                // This is a plain text substitution over the whole cloned subtree,
                                // so every _LOOPCONTROLLERLOOPS_ inside it gets the action's
                                // value.
                                newNode.InnerXml = newNode.InnerXml.Replace("_LOOPCONTROLLERLOOPS_",
                                        current.Value);
                            }

                            var newTestName = newNodeTestName != null
                                ? (newNodeTestName.Attributes != null
                                    ? (newNodeTestName.Attributes["testname"] != null
                                        ? newNodeTestName.Attributes["testname"].Value
                                        : string.Empty)
                                    : string.Empty)
                                : string.Empty;

                            // The renamed testname, including its " #n" suffix, is passed in so
                            // the regression post-processor can record the exact transaction
                            // controller name.
                            PreCloneModifications(ref newNode , current , newTestName , current.NextObjectId,current.MinNbrSelections,current.MaxNbrSelections);

                            // Timer and deviation are filled in the cloned hashTree, where the
                            // timer elements live, not in the element itself.
                            PreCloneTimerModifications(ref newNode , current.Timer , current.Deviation);

                            // append new node to current hashTree
                            var targetHashTree = doc.DocumentElement.SelectSingleNode(targetNode);
                            if ( targetHashTree != null )
                            {
                                if ( Parameters.Type.Equals(REGRESSION_SCRIPT) && targetNodeResetNode != null )
                                {
                                    targetHashTree.InsertAfter(newNode , insertAfterNode);
                                }
                                else
                                {
                                    targetHashTree.AppendChild(newNode);
                                }
                            }

                            break;
                        case XPathType.GenericExtractor:
                        case XPathType.ChartExtractor:

                            if ( !string.IsNullOrEmpty(current.Extractor) )
                            {
                                ConsoleOutput("Extractor: " + current.Extractor , true , true);
                            }
                            else
                            {
                                ConsoleOutput("Extractor: " + current.Controller , true , true);
                            }

                            // The template's hashTree supplies the extractor children. The
                            // template element itself is not copied for extractors.
                            var templateHashTree = doc.DocumentElement.SelectSingleNode(sourceNode +
                                                                                        "/following::hashTree");

                            // Extractors copy every child of the template's hashTree rather than
                            // the template element itself. Each child is patched with
                            // current.Value, which holds the next object's value at this point.
                            for ( var i = 0 ;
                                templateHashTree != null && i < templateHashTree.ChildNodes.Count ;
                                i++ )
                            {
                                var extractorNode = templateHashTree.ChildNodes[i].CloneNode(true);

                                PreCloneModifications(ref extractorNode , current , string.Empty , current.Value,
                                    current.MinNbrSelections, current.MaxNbrSelections);

                                var dest = doc.DocumentElement.SelectSingleNode(targetNode);
                                if ( dest != null )
                                {
                                    dest.AppendChild(extractorNode);
                                }
                                else
                                {
                                    ConsoleOutput(
                                        "ERROR: No node found for appending Extractor node" , true , false);
                                    ConsoleOutput(targetNode , true , false);
                                }
                            }

                            break;
                    }
                }
                catch ( Exception ex )
                {
                    ConsoleOutput("ERROR: " + ex.Message , true , false);
                }
            } // Ignore copy if already present in source
            else if ( !string.IsNullOrEmpty(current.Extractor) )
            {
                ConsoleOutput(
                    "WARNING: No extractor available for '" + current.Controller + "'" ,
                    true , false);
            }
        }

        private static void PreCloneModifications(ref XmlNode newNode , ActionMethod current , string testname , string value,
            string minNbrSelections, string maxNbrSelections)
        {
            // "{UNSEEDED}" flips seeded/unseeded template variants: elements whose testname starts
            // with SEEDED are disabled and those starting with UNSEEDED are enabled. Names
            // matching neither are left as they are.
            if ( value == "{UNSEEDED}" )
            {
                try
                {
                    var newNodeTestname = newNode.SelectSingleNode(".");
                    if ( newNodeTestname?.Attributes == null || newNode.Attributes == null )
                    {
                        ConsoleOutput("ERROR: Unable to set node SEEDED/UNSEEDED " , true , false);
                    }
                    else
                    {
                        if ( newNodeTestname.Attributes["testname"] != null )
                        {
                            if ( newNodeTestname.Attributes["testname"].Value.StartsWith("SEEDED") )
                            {
                                ConsoleOutput(newNode.Attributes["testname"].Value + " DISABLED" , true , true);
                                newNode.Attributes["enabled"].Value = "false";
                            }

                            if ( newNodeTestname.Attributes["testname"].Value.StartsWith("UNSEEDED") )
                            {
                                ConsoleOutput(newNode.Attributes["testname"].Value + " ENABLED" , true , true);
                                newNode.Attributes["enabled"].Value = "true";
                            }
                        }
                    }
                }
                catch ( Exception ex )
                {
                    ConsoleOutput("ERROR: Exception caught: " + ex.Message , true , false);
                }
            }

            // After the seeded check, the node's own testname selects two file-driven variants.
            // Any other testname goes straight to the placeholder replacements.
            var testnameNode = newNode.SelectSingleNode(".");

            // switch files for random selections (checkfiles/temp)
            if ( testnameNode?.Attributes?["testname"] != null )
            {
                switch ( testnameNode.Attributes["testname"].Value )
                {
                    case "Searchterm from file":
                        // Only the text true, in any case, enables the element, and the enabled
                        // attribute receives True or False. _SEARCHFROMFILE_ falls back to FALSE
                        // when the attribute is empty.
                        var searchFromFileTrue = !string.IsNullOrWhiteSpace(current.SearchFromFile) &&
                                                 current.SearchFromFile.ToLowerInvariant().Equals("true");
                        ConsoleOutput(
                            (newNode.Attributes != null ? newNode.Attributes["testname"].Value : "_TESTNAME_") + " " +
                            (searchFromFileTrue ? " ENABLED" : " DISABLED") , true , true);
                        if ( newNode.Attributes != null )
                            newNode.Attributes["enabled"].Value =
                                searchFromFileTrue.ToString(CultureInfo.InvariantCulture);
                        if ( newNode.InnerText.Contains("_SEARCHFROMFILE_") )
                            newNode.InnerXml = newNode.InnerXml.Replace("_SEARCHFROMFILE_",
                                !string.IsNullOrWhiteSpace(current.SearchFromFile) ? current.SearchFromFile : "FALSE");
                        // The search file path is built relative to the JMeter wdir property. For
                        // example, a SearchString of terms.csv becomes
                        // ${__P(wdir,)}\..\SupportFiles\terms.csv.
                        if ( searchFromFileTrue && newNode.InnerText.Contains("_SEARCHSTRING_") )
                        {
                            if ( !string.IsNullOrEmpty(current.SearchString) )
                                newNode.InnerXml =
                                    newNode.InnerXml.Replace("_SEARCHSTRING_",
                                        string.Format("{1}..\\SupportFiles\\{0}" , current.SearchString , "${__P(wdir,)}\\"));
                            else
                                ConsoleOutput("WARNING: No file defined for search." , true , false);
                        }
                        break;
                    case "Notes from file":
                        // Notes work like search terms. For example, NoteString n.txt becomes
                        // ${__P(wdir,)}\..\SupportFiles\n.txt when notes come from a file.
                        var NotesFromFileTrue = !string.IsNullOrWhiteSpace(current.NotesFromFile) &&
                            current.NotesFromFile.ToLowerInvariant().Equals("true");
                        ConsoleOutput(
                            (newNode.Attributes != null ? newNode.Attributes["testname"].Value : "_TESTNAME_") + " " +
                            (NotesFromFileTrue ? " ENABLED" : " DISABLED"), true, true);
                        if (newNode.Attributes != null)
                            newNode.Attributes["enabled"].Value =
                                NotesFromFileTrue.ToString(CultureInfo.InvariantCulture);
                        if (newNode.InnerXml.Contains("_NOTEFROMFILE_"))
                            newNode.InnerXml = newNode.InnerXml.Replace("_NOTEFROMFILE_",
                                !string.IsNullOrWhiteSpace(current.NotesFromFile) ? current.NotesFromFile : "FALSE");
                        if (NotesFromFileTrue && newNode.InnerText.Contains("_NOTE_"))
                        {
                            if (!string.IsNullOrEmpty(current.NoteString))
                                    newNode.InnerXml =
                                        newNode.InnerXml.Replace("_NOTE_","${__P(wdir,)}\\..\\SupportFiles\\" + current.NoteString);
                            else
                                ConsoleOutput("WARNING: No file defined for notes.", true, false);
                        }
                        break;
                }
            }

            // general text insertions
            var testInput = newNode.SelectSingleNode("/stringProp[@name='script']");
            // The script stringProp holds the template's placeholders. Each placeholder is
            // replaced only where present, some only when the action supplies a non-empty value,
            // so an unfilled placeholder stays in the output.
            if ( testInput != null )
            {
                // add identifier
                if ( !string.IsNullOrEmpty(current.ObjectId) && testInput.InnerText.Contains("_IDENTIFIER_") )
                {
                    ConsoleOutput("ObjectID: " + current.ObjectId , true , true);
                    testInput.InnerText = testInput.InnerText.Replace("_IDENTIFIER_" , current.ObjectId);
                }

                // value is the step's NextObjectId when an action is cloned and its Value when an
                // extractor is cloned, as CloneNode passes them.
                if ( !string.IsNullOrEmpty(value) && testInput.InnerText.Contains("_ELEMENTVALUE_") )
                {
                    ConsoleOutput("Value: " + value , true , true);
                    testInput.InnerText = testInput.InnerText.Replace("_ELEMENTVALUE_" , value);
                }

                if ( !string.IsNullOrEmpty(current.ValueById) && testInput.InnerText.Contains("_VALUEBYID_") )
                {
                    testInput.InnerText = testInput.InnerText.Replace("_VALUEBYID_" , current.ValueById);
                }

                // Steps built by ReadScript always have these four set, at least to "". The reg--
                // steps created in CreateScript leave them null and skip these replacements.
                if ( current.SearchString != null && testInput.InnerText.Contains("_SEARCHSTRING_") )
                {
                    testInput.InnerText = testInput.InnerText.Replace("_SEARCHSTRING_" , current.SearchString);
                }

                //Insert note string to inner xml field
                if ( current.NoteString != null && testInput.InnerText.Contains("_NOTE_") )
                {
                    testInput.InnerText = testInput.InnerText.Replace("_NOTE_" , current.NoteString);
                }

                if ( current.SearchFromFile != null && testInput.InnerText.Contains("_SEARCHFROMFILE_") )
                {
                    testInput.InnerText = testInput.InnerText.Replace("_SEARCHFROMFILE_" ,
                        !string.IsNullOrWhiteSpace(current.SearchFromFile) ? current.SearchFromFile : "FALSE");
                }

                if (current.NotesFromFile != null && testInput.InnerText.Contains("_NOTEFROMFILE_"))
                {
                    testInput.InnerText = testInput.InnerText.Replace("_NOTEFROMFILE_",
                        !string.IsNullOrWhiteSpace(current.NotesFromFile) ? current.NotesFromFile : "FALSE");
                }

                // Random
                // Insert random seed values
                if ( testInput.InnerText.Contains("_SEEDVALUE1_") )
                {
                    // The rotating property is read once into randomNumbers, so the four
                    // placeholders share one rotation and each such element advances the shared
                    // order by one entry. With the initial list the first element gets C1, C2, C3,
                    // C4 and the next gets C2, C3, C4, C1.
                    ConsoleOutput("Random seed variables inserted" , true , true);

                    // Chart extractors take the NoRotate seed set and everything else takes the
                    // rotating set. Each set must hold at least four entries for indexes 0 through
                    // 3.
                    var randomNumbers = (current.GroupType == XPathType.ChartExtractor
                                            ? Parameters.RandomChartNumberNoRotate
                                            : Parameters.RandomChartNumber);

                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUE1_" , randomNumbers[0]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUE2_" , randomNumbers[1]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUE3_" , randomNumbers[2]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUE4_" , randomNumbers[3]);
                }
                if ( testInput.InnerText.Contains("_SEEDVALUER1_") )
                {
                    ConsoleOutput("Random seed variables inserted" , true , true);

                    // The R set rotates independently of the chart set, so its first rotating read
                    // yields R1 to R4 regardless of how often the chart set was read.
                    var randomNumbers = (current.GroupType == XPathType.ChartExtractor
                                            ? Parameters.RandomRNumberNoRotate
                                            : Parameters.RandomRNumber);

                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUER1_" , randomNumbers[0]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUER2_" , randomNumbers[1]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUER3_" , randomNumbers[2]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUER4_" , randomNumbers[3]);
                }
                if ( testInput.InnerText.Contains("_SEEDVALUEC1_") )
                {
                    ConsoleOutput("Random seed variables inserted" , true , true);

                    var randomNumbers = (current.GroupType == XPathType.ChartExtractor
                                            ? Parameters.RandomCNumberNoRotate
                                            : Parameters.RandomCNumber);

                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUEC1_" , randomNumbers[0]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUEC2_" , randomNumbers[1]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUEC3_" , randomNumbers[2]);
                    testInput.InnerText = testInput.InnerText.Replace("_SEEDVALUEC4_" , randomNumbers[3]);
                }

                // Number of selected cells in a choisevariable 
                if ( testInput.InnerText.Contains("_NBRSELECTED_") )
                {
                    // NbrSelected defaults to "", so an absent nbrselected attribute empties this
                    // placeholder.
                    ConsoleOutput("Selection amount: " + current.NbrSelected , true , true);
                    testInput.InnerText = testInput.InnerText.Replace("_NBRSELECTED_" , current.NbrSelected);
                }

                // Container dispaly: X-amount
                if ( testInput.InnerText.Contains("_NBRSELECTEDX_") )
                {
                    ConsoleOutput("Selection X-amount : " + current.NbrSelectedX , true , true);
                    testInput.InnerText = testInput.InnerText.Replace("_NBRSELECTEDX_" , current.NbrSelectedX);
                }

                // Container display: Y-amount
                if ( testInput.InnerText.Contains("_NBRSELECTEDY_") )
                {
                    ConsoleOutput("Selection Y-amount : " + current.NbrSelectedY , true , true);
                    testInput.InnerText = testInput.InnerText.Replace("_NBRSELECTEDY_" , current.NbrSelectedY);
                }

                // Random: positionId
                if ( testInput.InnerText.Contains("_POSITIONID_") )
                {
                    if ( string.IsNullOrWhiteSpace(current.PositionId) )
                        current.PositionId = "1";

                    // The position is 1-based in the project file and 0-based in the script. For
                    // example, positionid 3 is written as 2. A non-numeric value throws here, and
                    // the exception is caught by the caller's try.
                    var positionIdZeroBased =
                        Convert.ToString(
                            Convert.ToInt64(current.PositionId) - 1); // transform positionid to a 0-based value

                    testInput.InnerText = testInput.InnerText.Replace("_POSITIONID_" , positionIdZeroBased);
                }

                // Container: ContainerId
                if ( testInput.InnerText.Contains("_CONTAINER_") )
                {
                    testInput.InnerText = testInput.InnerText.Replace("_CONTAINER_" , current.ContainerId);
                    ConsoleOutput("ContainerID: " + current.ContainerId , true , true);
                }

                // Container: Select in sequenxe
                if ( testInput.InnerText.Contains("_SELECTIONSINSEQUENCE_") )
                {
                    ConsoleOutput("Select in sequence : " + current.SelectInSequence , true , true);
                    testInput.InnerText = testInput.InnerText.Replace("_SELECTIONSINSEQUENCE_" , current.SelectInSequence);
                }

                // The minimum and maximum come from the parameters rather than from current,
                // although CloneNode passes current's own values.
                if ( testInput.InnerText.Contains("_MINNBRSELECTIONS_") )
                {
                    ConsoleOutput("Minimum number of selections : " + minNbrSelections, true, true);
                    testInput.InnerText = testInput.InnerText.Replace("_MINNBRSELECTIONS_" , minNbrSelections);
                }

                if ( testInput.InnerText.Contains("_MAXNBRSELECTIONS_") )
                {
                    ConsoleOutput("Maximum number of selections : " + maxNbrSelections, true, true);
                    testInput.InnerText = testInput.InnerText.Replace("_MAXNBRSELECTIONS_" , maxNbrSelections);
                }

                if ( testInput.InnerText.Contains("_SELECTMETHOD_") )
                {
                    ConsoleOutput("Selection method : " + current.SelectMethod , true , true);
                    testInput.InnerText = testInput.InnerText.Replace("_SELECTMETHOD_" , current.SelectMethod);
                }

                // Set bookmarkname
                if ( testInput.InnerXml.Contains("_BMNAME_") && !string.IsNullOrWhiteSpace(current.Bookmarkname) )
                {
                    ConsoleOutput("BOOKMARKNAME : " + current.Bookmarkname , true , true);
                    testInput.InnerXml = testInput.InnerXml.Replace("_BMNAME_" , current.Bookmarkname);
                }

                // Set StandardAction
                if ( testInput.InnerXml.Contains("_STDNACTION_") && !string.IsNullOrWhiteSpace(current.StandardAction) )
                {
                    ConsoleOutput("STANDARDACTION : " + current.StandardAction , true , true);
                    testInput.InnerXml = testInput.InnerXml.Replace("_STDNACTION_" , current.StandardAction);
                }
            }
            else
            {
                // JSR223
                testInput = newNode.SelectSingleNode("/hashTree/JSR223PreProcessor/stringProp[@name='script']");

                // add identifier
                if ( testInput != null )
                {
                    if ( !string.IsNullOrEmpty(current.ObjectId) && testInput.InnerText.Contains("_IDENTIFIER_") )
                    {
                        ConsoleOutput("ObjectID: " + current.ObjectId , true , true);
                        testInput.InnerText = testInput.InnerText.Replace("_IDENTIFIER_" , current.ObjectId);
                    }
                }
                else
                {
                    // Settings
                    testInput =
                        newNode.SelectSingleNode(
                            "/CounterConfig[@testname='reg-- TestLoop - Counter']/stringProp[@name='CounterConfig.end']");
                    if ( testInput != null )
                    {
                        int dummyInt;
                        // The loop counter end is written only when the value parses as an
                        // integer; otherwise the template's own value is kept and an error is
                        // printed.
                        if ( int.TryParse(current.Value , out dummyInt) )
                        {
                            testInput.InnerText = current.Value;
                        }
                        else
                        {
                            ConsoleOutput("ERROR: Failed to set Testloop end" , true , false);
                        }
                    }
                }
            }

            // .. and set the transactioncontroller name for transactiontimer calculations - might not be ..
            testInput = newNode.SelectSingleNode(
                "/hashTree/BeanShellPostProcessor[@testname='reg-- BSHPostP - set current values (action, elem, objID)']/stringProp[@name='script']");
            // Extractors are called with an empty testname, so in their clones this placeholder
            // stays unchanged.
            if ( testInput != null && (testInput.InnerText.Contains("_TRANSACTIONCONTROLLERNAME_") &&
                                       !string.IsNullOrEmpty(testname)) )
            {
                testInput.InnerText = testInput.InnerText.Replace("_TRANSACTIONCONTROLLERNAME_" , testname);
            }
        }

        private static void PreCloneTimerModifications(ref XmlNode newNode , string timerValue , string deviationValue)
        {
            string[] useTimers = { "GaussianRandomTimer" , "UniformRandomTimer" , "ConstantTimer" };
            // For example, Timer 5000 and Deviation 2000 turn _TIMERVALUE_ into 5000 and
            // _DEVIATIONVALUE_ into 2000 in whichever of the three timers the hashTree holds.
            foreach ( var timer in useTimers )
            {
                // All three timer kinds are probed using the ConstantTimer.delay property name,
                // and deviation uses RandomTimer.range. Placeholders are replaced only where the
                // template still holds them.
                if ( !string.IsNullOrEmpty(timerValue) &&
                     newNode.SelectSingleNode(
                         "/hashTree/" + timer + "/stringProp[@name='ConstantTimer.delay']") != null )
                {
                    var node =
                        newNode.SelectSingleNode("/hashTree/" + timer + "/stringProp[@name='ConstantTimer.delay']");
                    ConsoleOutput("Timer: " + timerValue , true , true);
                    if ( node == null )
                    {
                        ConsoleOutput("ERROR: Failed to set timer value " , true , false);
                    }
                    else
                    {
                        node.InnerText = node.InnerText.Replace("_TIMERVALUE_" , timerValue);
                    }
                }

                if ( !string.IsNullOrEmpty(deviationValue) &&
                     newNode.SelectSingleNode(
                         "/hashTree/" + timer + "/stringProp[@name='RandomTimer.range']") != null )
                {
                    var node = newNode.SelectSingleNode("/hashTree/" + timer + "/stringProp[@name='RandomTimer.range']");
                    ConsoleOutput("Deviation: " + deviationValue , true , true);
                    if ( node == null )
                    {
                        ConsoleOutput("ERROR: Failed to set deviation value." , true , false);
                    }
                    else
                    {
                        node.InnerText = node.InnerText.Replace("_DEVIATIONVALUE_" , deviationValue);
                    }
                }
            }
        }

        private static void RemoveDisabledNodes(ref XmlDocument xmldoc)
        {
            var removedObjects = 0;
            try
            {
                // Elements named View Results Tree stay even when disabled.
                IEnumerable<string> keepNodesList = new[] { "View Results Tree" };
                // Disabled elements that could not be removed are listed here so the query skips
                // them and the loop can end.
                var notRemovedNodes = new List<XmlNode>();

                // Each pass re-queries the document and removes one disabled element with its
                // paired hashTree. The loop ends when the query finds nothing, so the element list
                // is never iterated while it is being mutated.
                while ( true )
                {
                    XmlNode disabledNode;
                    try
                    {
                        // First() throws when nothing matches, and the catch below turns that into
                        // null, which is the loop's only normal exit. Elements without a testname
                        // count as kept, as do elements named in keepNodesList.
                        disabledNode = (from XmlNode xmlNode in
                                            xmldoc.SelectNodes(
                                                "/jmeterTestPlan/hashTree/hashTree//*[@enabled='false']")
                                        let enabled = xmlNode.Attributes?["enabled"]
                                        let keepNode = xmlNode.Attributes?["testname"] == null ||
                                                       keepNodesList.Any(
                                                           x => x.Equals(xmlNode.Attributes["testname"].Value))
                                        where
                                            enabled != null &&
                                            enabled.Value.ToLowerInvariant().Equals("false") &&
                                            !keepNode && !notRemovedNodes.Contains(xmlNode)
                                        select xmlNode).First();
                    }
                    catch
                    {
                        disabledNode = null;
                    }

                    if ( disabledNode == null )
                        break;

                    // Test-plan trees store each element followed by a sibling hashTree holding
                    // its children. Both must go together, or the remaining hashTree would attach
                    // to the wrong element.
                    var siblingNode = disabledNode.NextSibling;

                    // Both nodes are removed from their parents, and each removal counts as one
                    // object in the final total.
                    if ( siblingNode?.ParentNode != null && disabledNode.ParentNode != null &&
                         siblingNode.Name.ToLowerInvariant().Equals("hashtree") )
                    {
                        siblingNode.ParentNode.RemoveChild(siblingNode);
                        disabledNode.ParentNode.RemoveChild(disabledNode);
                        removedObjects++;
                    }
                    else
                    {
                        // When the next sibling is not a hashTree the element stays, and the
                        // next passes skip it.
                        ConsoleOutput("ERROR: Node not removed" , true , false);
                        notRemovedNodes.Add(disabledNode);
                    }
                }
            }
            catch
            {
                ConsoleOutput("ERROR: - failed to remove disabled item/-s" , true , false);
            }

            // This summary is verbose-only, while the error lines above show whenever -s is
            // absent.
            ConsoleOutput($"{removedObjects} objects removed" , true , true);
        }

        private static void ConsoleOutput(string text , bool newline = true , bool verbosive = false)
        {
            if ( Parameters.Silent )
                return;
            // Verbose-only messages are dropped unless -v was given, and Silent overrides
            // everything, including error lines, so a silent run reports failures only through the
            // output file being absent.
            if ( !Parameters.Verbosive & verbosive )
                return;

            // Callers pass newline false to build one line from several calls, such as Writing:
            // followed by Finished!.
            text += newline ? Environment.NewLine : "";
            Console.Write(text);
        }

        /// <summary>
        /// GenericAction clones from the actions group and makes Controller the bare action. The
        /// two extractor kinds both clone from the extractors group and differ only in where
        /// CloneNode attaches them.
        /// </summary>
        public enum XPathType { GenericAction, GenericExtractor, ChartExtractor }
    }
}
