-- TaskWindow: the task window, which the code reaches as a LuaWindow (TaskData, TalentWindow) with the functions
-- below. The task lists it shows are the client's (ClientTaskData), which TaskTroopWindow follows in the town: when one
-- changes while the window is open, the window shows it again. GetTaskBtn: the server gave a task (TASK_ID,
-- TASK_TYPE), which the town's task list shows: the window gives way to it.
TaskWindow = {}

function TaskWindow:RefreshAcceptedList(win)
    win:Refresh(nil)
end

function TaskWindow:RefreshCanAcceptList(win)
    win:Refresh(nil)
end

function TaskWindow:GetTaskBtn(win)
    if win:IsOpen() then
        win:Close()
    end
end
