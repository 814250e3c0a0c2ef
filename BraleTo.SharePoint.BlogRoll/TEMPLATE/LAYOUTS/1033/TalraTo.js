// Blog Roll tool part: a check box enables the text boxes that it names, and disables them while it is not checked.
function brBlogAggTP(checkBoxId) {
    var enabled = document.getElementById(checkBoxId).checked;
    for (var i = 1; i < arguments.length; i++) {
        document.getElementById(arguments[i]).disabled = !enabled;
    }
}

// The feed's check box: its title and description text boxes.
function brBlogAggTPFeed(checkBoxId, titleId, descriptionId) {
    brBlogAggTP(checkBoxId, titleId, descriptionId);
}
