/*
 * Builds message-bus settings from an app-settings collection.
 * MessageBusConfiguration.FromAppSettings calls the RabbitMQ and Azure Service Bus readers and
 * looks up a tracing queue name. Each setting is read under two key spellings: the colon form
 * first, and the colon-less form when the first is missing or empty. Each transport reader returns
 * null when it finds no value, so zero, one or both transports may come back configured.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using NLog;

namespace Dalrivex.DesignEditor.Code.Configuration.MessageBus
{
    /// <summary>
    /// Wraps a single connection string, kept exactly as read from settings and not parsed.
    /// </summary>
    public class AzureServiceBusConfiguration
    {
        public string ConnectionString { get; private set; }

        public static AzureServiceBusConfiguration FromAppSettings(NameValueCollection appSettings)
        {
            var configStr = ReadConfigurationValue(appSettings);
            if (string.IsNullOrEmpty(configStr))
            {
                return null;
            }

            return new AzureServiceBusConfiguration
            {
                ConnectionString = configStr
            };
        }

        private static string ReadConfigurationValue(NameValueCollection appSettings)
        {
            // NameValueCollection gives null for a missing key, so the fallback is taken both when
            // the colon-form key is missing and when it is empty.
            if (!string.IsNullOrEmpty(appSettings["MessageBus:AzureServiceBus"]))
            {
                return appSettings["MessageBus:AzureServiceBus"];
            }

            return appSettings["MessageBusAzureServiceBus"];
        }
    }

    public class MessageBusConfiguration
    {
        public RabbitMqConfiguration RabbitMqConfiguration { get; set; }
        public AzureServiceBusConfiguration AzureServiceBusConfiguration { get; set; }
        public string TracingQueueName { get; set; }

        public static MessageBusConfiguration FromAppSettings(NameValueCollection appSettings)
        {
            return new MessageBusConfiguration
            {
                RabbitMqConfiguration = RabbitMqConfiguration.FromAppSettings(appSettings),
                AzureServiceBusConfiguration = MessageBus.AzureServiceBusConfiguration.FromAppSettings(appSettings),
                TracingQueueName = GetTracingQueueName(appSettings)
            };
        }

        /// <summary>
        /// Uses the same two-key fallback as the transport readers and gives null when neither key
        /// holds a value.
        /// </summary>
        private static string GetTracingQueueName(NameValueCollection appSettings)
        {
            if (!string.IsNullOrEmpty(appSettings["Accounting:TracingQueueName"]))
            {
                return appSettings["Accounting:TracingQueueName"];
            }

            return appSettings["AccountingTracingQueueName"];
        }
    }

    public class RabbitMqConfiguration
    {
        public string Host { get; private set; }
        public string VirtualHost { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }

        public static RabbitMqConfiguration FromAppSettings(NameValueCollection appSettings)
        {
            var configStr = ReadConfigurationValue(appSettings);
            if (string.IsNullOrEmpty(configStr))
            {
                return null;
            }

            var rabbitMqParams = BuildParamDictionary(configStr);

            // Host, VirtualHost, Username and Password must all be present, because the dictionary
            // indexer throws KeyNotFoundException for a missing key; any extra keys are ignored.
            return new RabbitMqConfiguration
            {
                Host = rabbitMqParams["Host"],
                VirtualHost = rabbitMqParams["VirtualHost"],
                User = rabbitMqParams["Username"],
                Password = rabbitMqParams["Password"]
            };
        }

        private static string ReadConfigurationValue(NameValueCollection appSettings)
        {
            if (!string.IsNullOrEmpty(appSettings["MessageBus:RabbitMQ"]))
            {
                return appSettings["MessageBus:RabbitMQ"];
            }

            return appSettings["MessageBusRabbitMQ"];
        }

        /// <summary>
        /// Splits on ';' and then at the first '=' only, so a value may contain '='. Pieces without
        /// '=' are dropped, keys match case-insensitively, a repeated key keeps its last value, and
        /// nothing is trimmed. Example: "Host=h;username=u;Password=a=b;junk" gives Host h,
        /// Username u and Password "a=b".
        /// </summary>
        public static Dictionary<string, string> BuildParamDictionary(string text)
        {
            var dictionary = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
            foreach (var keyValuePair in text.Split(';'))
            {
                var keyValue = keyValuePair.Split(new[] {'='}, 2);
                if (keyValue.Length == 2)
                {
                    dictionary[keyValue[0]] = keyValue[1];
                }
            }

            return dictionary;
        }
    }
}
