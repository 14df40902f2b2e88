/*
 * Holds a result with a success flag, a message and an array of records, each with an id, task
 * code, JSON text and image URL.
 */
namespace PhotoApp.Models
{
    class ClientTaskListModel
    {
        public bool success { get; set; }
        public string msg { get; set; }
        public Datum[]  data { get; set; }

        public class Datum
        {
            public int id { get; set; }
            public string taskId { get; set; }
            public string json { get; set; }
            public string imgUrl { get; set; }
        }

    }
}
