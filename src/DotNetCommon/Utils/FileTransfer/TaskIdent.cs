/*
 * Holds a task id and a device id string, filled field by field from the engine's TTaskIdent.
 */
namespace DotNetCommon.Utils.FileTransfer
{
    public struct TaskIdent
    {
        public int taskId;
        public string devId;

        public TaskIdent(ElriNex.TTaskIdent id)
        {
            this.taskId = id.taskId;
            this.devId = id.bsDevId;
        }
    }
}
