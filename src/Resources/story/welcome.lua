-- The story script a DoLua packet names ({"proto":"DoLua","lua":"story/welcome"}); it runs on
-- StoryLua while the story lasts. OnStart greets the player on the notice line and names the
-- cell to walk to; each cell the main role reaches is told there, and reaching that cell ends
-- the story.
local T = {}

function T:OnStart(story)
	self.story = story
	UINotice.ShowNotice("故事开始：" .. WorldProxy.instance.mainRole.id.name .. "，走到(5,2)吧")
end

function T:OnMainRoleReachedPos(x, y)
	if x == 5 and y == 2 then
		UINotice.ShowNotice("故事结束")
		UnityEngine.Object.Destroy(self.story)
	else
		UINotice.ShowNotice("走到了(" .. x .. "," .. y .. ")")
	end
end

return T
