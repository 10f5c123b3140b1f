/*
 * Defines the numeric result codes, product kinds and instance states of the virtual PLC
 * communicator, all with explicit values. Error codes are banded by tens: general outcomes below
 * 10, instance problems from 10, configuration problems from 20, and image use at 30.
 */
namespace ELREVIA.VirtualPlcCommunicator
{
    public enum Error
    {
        ERR_OK = 0,
        ERR_FAILED = 1,
        ERR_PERMISSION = 2,
        ERR_TOOLS = 3,
        ERR_FILENOTFOUND = 4,
        ERR_USER_ABORT = 5,
        ERR_INSTANCENAME_INVALID = 10,
        ERR_INSTANCE_EXISTS = 11,
        ERR_INSTANCE_RUNNING = 12,
        ERR_CONFIG_INVALID_ACTION = 20,
        ERR_CONFIG_INVALID_KEY = 21,
        ERR_CONFIG_INVALID_VALUE = 22,
        ERR_CONFIG_INVALID_JSON = 23,
        ERR_IMAGE_USED_BY_INSTANCE = 30
    }

    public enum ProductType
    {
        Runtime = 0,
        Gateway = 1,
        SafetyRuntime = 2,
        SafetyTimeprovider = 3,
        None = 4
    }

    public enum Status
    {
        Unknown = 0,
        Idle = 1,
        Running = 2,
        DoesNotExist = 3
    }
}
