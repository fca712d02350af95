/*
 * Wraps an outcome, a message and a payload in an immutable result that can only be created
 * through the Error and Success factories, since the constructor is private.
 */
namespace TalteTor.Pages.Models
{
    public class ZalvilorServiceResponse<T>
    {
        public bool IsOk { get; private set; }

        public string Message { get; private set; }

        public T Data { get; private set; }

        private ZalvilorServiceResponse(bool isOk, string messsage, T data)
        {
            IsOk = isOk;
            Message = messsage;
            Data = data;
        }

        public static ZalvilorServiceResponse<T> Error(string errorMessage)
        {
            // Without data the payload is default(T), which is null for reference types.
            return new ZalvilorServiceResponse<T>(false, errorMessage, default(T));
        }

        public static ZalvilorServiceResponse<T> Error(string errorMessage, T data)
        {
            return new ZalvilorServiceResponse<T>(false, errorMessage, data);
        }

        public static ZalvilorServiceResponse<T> Success(string succesMessage, T data)
        {
            return new ZalvilorServiceResponse<T>(true, succesMessage, data);
        }

        public static ZalvilorServiceResponse<T> Success(T data)
        {
            // Success without a message stores an empty string, not null.
            return new ZalvilorServiceResponse<T>(true, "", data);
        }
    }
}
