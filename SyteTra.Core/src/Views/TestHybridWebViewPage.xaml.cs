/*
 * Builds a test page that puts inline HTML into a hybrid web view and registers a callback that
 * greets whatever data it receives in an alert.
 */
using Xamarin.Forms;

using SyteTra.Core.Controls;

namespace SyteTra.Core.Views
{
    public partial class TestHybridWebViewPage : ContentPageBase
    {
        public TestHybridWebViewPage()
        {
            InitializeComponent();

            // The button passes the name field's value to invokeCSharpAction, and any thrown error
            // is appended to the result paragraph instead.
            hybridWebView.HtmlContent = @"<html>
<body>
<script src=""http://code.jquery.com/jquery-2.1.4.min.js""></script>
<h1>HybridWebView Test</h1>
<br/>
Enter name: <input type=""text"" id=""name"">
<br/>
<br/>
<button type=""button"" onclick=""javascript:invokeCSCode($('#name').val());"">Invoke C# Code</button>
<br/>
<p id=""result"">Result:</p>
<script type=""text/javascript"">
function log(str)
{
	$('#result').text($('#result').text() + "" "" + str);
}

function invokeCSCode(data) {
	try {
	    log(""Sending Data:"" + data);
	    invokeCSharpAction(data);
	}
	catch (err){
	  	log(err);
	}
}
</script>
</body>
</html>";

            // DisplayAlert's task is not awaited, so the callback returns before the alert closes.
            hybridWebView.RegisterAction(data => {
                DisplayAlert("Alert", "Hello " + data, "OK");
            });
        }
    }
}
