-- The story script a DoLua packet names ({"proto":"DoLua","lua":"story/welcome"}); it runs on
-- StoryLua while the story lasts. OnStart greets the player on the notice line; a Json packet
-- {"proto":"Json","story":TEXT} tells the next line of the story and {"story":"end"} ends it;
-- a Prop packet says which property of the role changed.
local T = {}

function T:OnStart(story)
	self.story = story
	UINotice.ShowNotice("故事开始：" .. WorldProxy.instance.mainRole.id.name)
end

function T:OnJson(host, json)
	local text = WorldHost.GetJsonStr(json, "story")
	if text == "end" then
		UINotice.ShowNotice("故事结束")
		UnityEngine.Object.Destroy(self.story)
	else
		UINotice.ShowNotice(text)
	end
end

function T:OnProp(host, prop, val)
	UINotice.ShowNotice(prop .. " = " .. val)
end

return T
