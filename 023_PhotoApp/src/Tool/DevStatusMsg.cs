namespace PhotoApp.Tool
{
    // The device-status messages WebSocketHelper sends to the platform's device hub: the SignalR
    // envelope (the same fields as its LoginV2 message) around a JSON text argument, and the
    // status message itself (msgType 8, as the hub's own messages carry msgType and data).
    // Status codes: 1 OK, 2 not OK.

    /// <summary>The DevStatus call: arguments (the status JSON), invocationId, target, type.</summary>
    public class devstatus_wrapped
    {
        public string[] arguments { get; }
        public string invocationId { get; }
        public string target { get; }
        public int type { get; }

        public devstatus_wrapped(string[] arguments, string invocationId, string target, int type)
        {
            this.arguments = arguments;
            this.invocationId = invocationId;
            this.target = target;
            this.type = type;
        }
    }

    /// <summary>The DevOnline heartbeat call: arguments (the socket token), invocationId, target, type.</summary>
    public class devheat_wrapped
    {
        public string[] arguments { get; }
        public string invocationId { get; }
        public string target { get; }
        public int type { get; }

        public devheat_wrapped(string[] arguments, string invocationId, string target, int type)
        {
            this.arguments = arguments;
            this.invocationId = invocationId;
            this.target = target;
            this.type = type;
        }
    }

    /// <summary>A status message: its type and the status.</summary>
    public class devstatus
    {
        public int msgType { get; }
        public devstatusItem data { get; }

        public devstatus(int msgType, devstatusItem data)
        {
            this.msgType = msgType;
            this.data = data;
        }
    }

    /// <summary>The station's status: device, camera and printer (1 OK, 2 not), paper left and total, upload disk size.</summary>
    public class devstatusItem
    {
        public int device { get; }
        public int camera { get; }
        public int printer { get; }
        public int pageLeft { get; }
        public int pageAll { get; }
        public int diskSize { get; }

        public devstatusItem(int device, int camera, int printer, int pageLeft, int pageAll, int diskSize)
        {
            this.device = device;
            this.camera = camera;
            this.printer = printer;
            this.pageLeft = pageLeft;
            this.pageAll = pageAll;
            this.diskSize = diskSize;
        }
    }
}
