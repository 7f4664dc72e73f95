namespace Kalkulator1.validation
{
    /// <summary>
    /// One validation message with the step it belongs to.
    /// </summary>
    public class SOLLATECValue
    {
        private string message;
        private string step;

        public SOLLATECValue(string message, string step)
        {
            this.message = message;
            this.step = step;
        }

        public string getMessage()
        {
            return message;
        }

        public string getStep()
        {
            return step;
        }
    }
}
