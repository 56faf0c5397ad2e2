/*
 * Wraps a payload of type T with a list of Result messages, whose Code maps 0 to error, 1 to info,
 * 2 to success and 3 to warning.
 */
namespace LordaVel.Models
{
    public class ApiResponse<T>
    {
        public T? Data { get; set; }
        public List<Result> Results { get; set; } = new List<Result>();
    }
    public class Result
    {
        public int Code { get; set; }
        public string? Text { get; set; }

        public bool IsSuccess => Code == 2;
        public bool IsError => Code == 0;
        public bool IsInfo => Code == 1;
        public bool IsWarning => Code == 3;
    }
}
