using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NIPO.Data;
using NIPO.Plugins;
using NIPO.Util;

namespace NIPO.Controller {
  /// <summary>
  /// This Class provides basic means to get access to any service
  /// offered by a servicePlugin. Service instances are automatically
  /// stored in here, and can be called by each InputPlugin directly or
  /// indirectly.
  /// </summary>
  public static class Service {
    /// <summary>
    /// A static list shared by every instance. Lookups are not synchronized against AddService.
    /// </summary>
    private static readonly List<ServicePlugin> Services = new List<ServicePlugin>();

    /// <summary>
    /// Gets the first service of the desired type stored in the collection and
    /// returns it.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    public static T GetService< T >() where T: ServicePlugin {
      // The first match in registration order wins, and a subclass of T also counts as a match. If
      // none is found, the result is null.
      foreach (ServicePlugin servicePlugin in Services) {
        if (servicePlugin is T) {
          return (T) servicePlugin;
        }
      }
      return default(T);
    }

    /// <summary>
    /// Gets a service based on the Regex of the ServiceName. The first service providing this name
    /// is returned as a result.
    /// </summary>
    /// <param name="serviceName">Regex of the service name.</param>
    /// <returns></returns>
    public static ServicePlugin GetService(string serviceName) {
      if (string.IsNullOrEmpty(serviceName)) {
        throw new ArgumentException("Cannot search for empty or null strings in service name");
      }

      Regex parsedRegex;
      try {
        // The name is treated as a regex pattern, not a literal. The pattern "Log" also matches
        // "Logger", and "." matches any name.
        parsedRegex = new Regex(serviceName);
      } catch (ArgumentException) {
        new Logger(typeof (Service).FullName).WriteErrorFormat("Illegal Regex Expression supplied for service name {0}", serviceName);
        return null;
      }

      foreach (ServicePlugin service in Services) {
        // Match succeeds on a match anywhere in the name. Anchor the pattern with ^ and $ to
        // require the full name.
        if ( parsedRegex.Match(service.ServiceName).Success ) return service;
      }

      return null;
    }

    /// <summary>
    /// Gets a service based on the Regex of the ServiceName and a valid input for the service
    /// </summary>
    /// <param name="serviceName">Name of the service.</param>
    /// <param name="input">The input.</param>
    /// <returns></returns>
    public static ServicePlugin GetService(string serviceName, DataTransferObject input) {
      if (String.IsNullOrEmpty(serviceName) || input == null) {
        throw new ArgumentException("Servicename was null or empty or input was null");
      }

      Regex parsedRegex;
      try {
        parsedRegex = new Regex(serviceName);
      }
      catch (ArgumentException) {
        new Logger(typeof(Service).FullName).WriteErrorFormat("Illegal Regex Expression supplied for service name {0}", serviceName);
        return null;
      }

      foreach (ServicePlugin service in Services) {
        // The name is checked first, so CanProcess is called only on services whose name matches.
        if (parsedRegex.Match(service.ServiceName).Success && service.CanProcess(input))
          return service;
      }

      return null;
    }

    /// <summary>
    /// Gets a service based on the Regex of the ServiceName and of the given ServiceDescription,
    /// first of first service is returned as a result.
    /// </summary>
    /// <param name="serviceName">Regex of the service name.</param>
    /// <param name="serviceDescription">Regex of the service description.</param>
    /// <returns></returns>
    public static ServicePlugin GetService(string serviceName, string serviceDescription) {
      if (string.IsNullOrEmpty(serviceName) || string.IsNullOrEmpty(serviceDescription)) {
        throw new ArgumentException("Search for empty or null strings in service name or service description");
      }

      Regex parsedName;
      Regex parsedDescription;
      try {
        parsedName = new Regex(serviceName);
        // If either pattern is invalid, the whole lookup returns null, and both patterns are
        // logged.
        parsedDescription = new Regex(serviceDescription);
      }
      catch (ArgumentException) {
        new Logger(typeof(Service).FullName).WriteErrorFormat("Illegal Regex Expression supplied for service name {0} and service description {1}", serviceName, serviceDescription);
        return null;
      }
      foreach (ServicePlugin service in Services) {
        if (parsedName.Match(service.ServiceName).Success && parsedDescription.Match(service.ServiceDescription).Success) {
          return service;
        }
      }
      return null;
    }

    /// <summary>
    /// Gets a service based on the Regex of the ServiceName and of the given ServiceDescription,
    /// and based on the input.
    /// </summary>
    /// <param name="serviceName">Regex of the service name.</param>
    /// <param name="serviceDescription">Regex of the service description.</param>
    /// <param name="input">The input.</param>
    /// <returns></returns>
    public static ServicePlugin GetService(string serviceName, string serviceDescription, DataTransferObject input) {
      if (string.IsNullOrEmpty(serviceName) || string.IsNullOrEmpty(serviceDescription) || input == null) {
        throw new ArgumentException("Search for empty or null strings in service name or service description or input was null");
      }

      Regex parsedName;
      Regex parsedDescription;
      try {
        parsedName = new Regex(serviceName);
        parsedDescription = new Regex(serviceDescription);
      } catch (ArgumentException) {
        new Logger(typeof(Service).FullName).WriteErrorFormat("Illegal Regex Expression supplied for service name {0} and service description {1}", serviceName, serviceDescription);
        return null;
      }
      foreach (ServicePlugin service in Services) {
        // Both the name and the description must match somewhere in their text. CanProcess is
        // evaluated twice for each candidate.
        if (parsedName.Match(service.ServiceName).Success && service.CanProcess(input) 
          && parsedDescription.Match(service.ServiceDescription).Success && service.CanProcess(input)) {
          return service;
        }
      }
     
      return null;
    }

    internal static void AddService(ServicePlugin service) {
      if ( !Services.Contains(service)) {
        Services.Add(service);
      }
    } 


  }
}
