/*
 * Runs a scripted batch of service calls described by a parsed JSON dictionary. ExecuteCommand
 * turns the "command_list" entries into Command objects, each naming a service, a public method
 * and its parameters, and executes them in order by reflection. A parameter is either a literal
 * value converted to the method's parameter type or a reference to the return value of an earlier
 * command, kept by command index. The first failure logs and stops the whole batch, and every step
 * is logged through Debug.LogError.
 */
using BriteLix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public class CommandService
{
    public CommandService()
    {
    }

    /// <summary>
    /// DEFAULT means ParameterValue is the argument itself; REFERENCE means it is the index of an
    /// earlier command whose result is passed instead.
    /// </summary>
    public enum ParameterTypeEnum
    {
        DEFAULT = 0,
        REFERENCE = 1
    }

    /// <summary>
    /// Command_CommandList
    /// </summary>
    public class Command
    {
        public Command()
        {
        }

        public string ServiceName { get; set; }
        public string MethodName { get; set; }
        public List<Parameter> ParameterList { get; set; }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ServiceName = JsonParser.GetString(data, "service_name", string.Empty);
                MethodName = JsonParser.GetString(data, "method_name", string.Empty);
                // Parameters are read from the same dictionary as the command, under its
                // "parameter_list" key.
                ParameterList = Parameter.ConvertList(data);
            }
        }

        public static List<Command> ConvertList(Dictionary<string, object> data)
        {
            // Each entry must be a Dictionary<string, object>; the cast below throws otherwise,
            // before any command runs.
            List<object> commandList = JsonParser.GetListDict(data, "command_list");
            List<Command> ret = new List<Command>();
            foreach (var item in commandList)
            {
                Command command = new Command();
                command.ParseObject((Dictionary<string, object>)item);
                ret.Add(command);
            }
            return ret;
        }
    }

    /// <summary>
    /// Command_ParameterList
    /// </summary>
    public class Parameter
    {
        public Parameter()
        {
        }

        public ParameterTypeEnum ParameterType { get; set; }
        public object ParameterValue { get; set; }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParameterType = JsonParser.ParseEnumDefault<ParameterTypeEnum>(JsonParser.GetString(data, "parameter_type", string.Empty));
                // The indexer requires the key; an entry without "parameter_value" throws
                // KeyNotFoundException while the batch is still being parsed.
                ParameterValue = data["parameter_value"];
            }
        }

        public static List<Parameter> ConvertList(Dictionary<string, object> data)
        {
            List<object> parameterList = JsonParser.GetListDict(data, "parameter_list");
            List<Parameter> ret = new List<Parameter>();
            foreach (var item in parameterList)
            {
                Parameter parameter = new Parameter();
                parameter.ParseObject((Dictionary<string, object>)item);
                ret.Add(parameter);
            }
            return ret;
        }
    }

    public static void ExecuteCommand(Dictionary<string, object> data)
    {
        // convert json to object
        List<Command> commandList = Command.ConvertList(data);

        // define result dict
        Dictionary<int, object> resultDict = new Dictionary<int, object>();

        // loop command
        for (int cmdIndex = 0; cmdIndex < commandList.Count; cmdIndex++)
        {
            // init command info
            Command command = commandList[cmdIndex];

            // build log
            StringBuilder log = new StringBuilder();
            log.AppendFormat("[{0}] ", cmdIndex);

            // checking service
            object service = SF.Get(command.ServiceName);
            log.AppendFormat(", Service: {0}", command.ServiceName);
            // A missing service, missing method, wrong argument count or bad reference returns at
            // once, so later commands in the batch never run.
            if (service == null)
            {
                log.Append(", Exception: Null Service");
                Debug.LogError(log);
                return;
            }

            // checking method
            MethodInfo method = service.GetType().GetMethod(command.MethodName);
            log.AppendFormat(", Method: {0}", command.MethodName);
            if (method == null)
            {
                log.Append(", Exception: Null Method");
                Debug.LogError(log);
                return;
            }

            // checking method parameter count
            ParameterInfo[] parameterList = method.GetParameters();
            int commandParameterCnt = command.ParameterList.Count;
            // Counts must match exactly; optional parameters are not filled in, so every parameter
            // needs an entry.
            if (parameterList.Count() != commandParameterCnt)
            {
                log.AppendFormat(", Exception: Missing parameter {0}", string.Empty);
                Debug.LogError(log);
                return;
            }

            try
            {
                // build parameter for reflection
                object[] param = new object[commandParameterCnt];
                // Convert.ChangeType adapts each parsed value, for example a boxed long to int, to
                // the declared parameter type and throws if it cannot.
                for (int i = 0; i < commandParameterCnt; i++)
                {
                    // parameter info
                    Type pType = parameterList[i].ParameterType;
                    Parameter cpType = command.ParameterList[i];
                    // Example: if command 0 returned 5, a REFERENCE parameter with value 0 in
                    // command 1 receives 5. The unboxing cast below needs the stored value to be a
                    // boxed int.
                    if (cpType.ParameterType == ParameterTypeEnum.REFERENCE)
                    {
                        // checking reference
                        int refIndex = (int)cpType.ParameterValue;
                        // Only indices of commands that already succeeded are present, so a
                        // reference can never point forward or at itself.
                        if (!resultDict.ContainsKey(refIndex))
                        {
                            log.AppendFormat(", Exception: Invalid ref index {0}", refIndex);
                            Debug.LogError(log);
                            return;
                        }

                        // replace parameter by reference
                        param[i] = Convert.ChangeType(resultDict[refIndex], pType);
                    }
                    else
                    {
                        // re-format
                        param[i] = Convert.ChangeType(cpType.ParameterValue, pType);
                    }
                }

                // call method
                object result = method.Invoke(service, param);
                // Stored under this command's index even when the method returns null, so later
                // references to it still resolve.
                resultDict.Add(cmdIndex, result);

                // log
                log.AppendFormat(", Result: {0}", "Success");
                Debug.LogError(log);
            }
            catch (Exception e)
            {
                // log exception
                log.AppendFormat(", Exception: {0}", e.Message);
                Debug.LogError(log);
                // Unlike the checks above, an exception leaves through break, which also ends the
                // batch.
                break;
            }
        }
    }
}
