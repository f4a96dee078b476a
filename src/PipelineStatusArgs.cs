using System;

public class PipelineStatusArgs : EventArgs
{
}
