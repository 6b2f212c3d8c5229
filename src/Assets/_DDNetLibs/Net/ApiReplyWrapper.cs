namespace Assets._DDNetLibs.Net
{
    /// <summary>A REST reply, or the error that came instead (ErrorVNext).</summary>
    public class ApiReplyWrapper<RT>
    {
        public RT Reply { get; set; }
        public string ErrorVNext { get; set; }
    }
}
