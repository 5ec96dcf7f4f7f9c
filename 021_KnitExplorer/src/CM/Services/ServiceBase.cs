/*
 * Base class holding a root directory path that only its own assembly can read or set.
 */
using System;
using System.Security.Cryptography;

namespace CM.Services;

public class ServiceBase
{
    internal String RootDirectory { get; set; }
}
