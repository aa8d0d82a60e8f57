/*
 * Contract for content sorted into categories: per-category content and unseen counts, category
 * choice, count-change subscriptions and a condition flag.
 */
using System;
using System.Collections.Generic;

public interface filteredGuicontentHandler
{
	List<int> getContentCounts();

	List<int> getUnseenCount();

	void setCategoryForItems(int num);

	int getSelectedCategory();

	void registerUpdateCountEvent(Action toHandle);

	void unRegisterUpdateCountEvent(Action toHandle);

	void setCondition(bool cond);
}
