/*
 * Plain holders: a driver's name and version; a queue's name, driver and port.
 */
using System;

namespace SolviMex {
 class PrinterDriverInfo { internal string Name, Version; }
 class PrinterQueueInfo { internal string Name, Driver, Port; }
}
