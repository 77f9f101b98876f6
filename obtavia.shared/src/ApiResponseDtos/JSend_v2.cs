/*
 * Generic envelope with a typed Data payload and field-level validation errors, each with a Field
 * and a Message; the error list starts empty.
 */
using System.Collections.Generic;

namespace obtavia.shared.ApiResponseDtos
{
    public class JSend_v2<T>
    {
        public JSend_v2()
        {
            ValidationErrors = new List<ValidationError>();
        }

        public T Data { get; set; }

        public IEnumerable<ValidationError> ValidationErrors { get; set; }
    }

    public class ValidationError
    {
        public string Field { get; set; }
        public string Message { get; set; }
    }
}
